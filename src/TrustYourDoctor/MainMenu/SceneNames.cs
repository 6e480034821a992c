namespace TrustYourDoctor.MainMenu
{
    /// <summary>
    /// Build indices of the game's scenes; the bootstrap scene is 0 and loads the main menu, which
    /// loads the gameplay scene.
    /// </summary>
    public enum SceneNames
    {
        MainMenu = 1,
        GamePlay = 2,
        Game = GamePlay,
    }
}
