/*
 * Returns a Difficulty, chosen separately for fishman and non-fishman cases.
 */
namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    public interface IDifficultyProvider
    {
        Difficulty GetDifficulty(bool argIsFishman);
    }
}
