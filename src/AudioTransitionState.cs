/*
 * Byte-backed enum of audio transition codes, with NONE as zero and the other values running one
 * through eight.
 */
using MiteZa.GameModules;
using MiteZa.SaveSystem;

public enum AudioTransitionState : byte
{
    NONE = 0,
    
    MainMenu = 1,
    Game_Cutscene = 2,
    Game_Morning = 3,
    Game_Night = 4,

    Game_Paused = 5,
    Game_UnPaused = 6,
    
    Creature_ManipulatorActivated = 7,
    Creature_ManipulatorDeactivated = 8,
}
