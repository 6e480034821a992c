/*
 * Difficulty levels whose numbers skip declaration order: Hard_1 equals 2, Medium_2 equals 3.
 */
using MiteZa.GameModules;

public enum Difficulty
{
    Easy,
    Medium_1,
    Medium_2 = 3,
    Hard_1 = 2,
    Hard_2 = 4
}
