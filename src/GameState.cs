/// <summary>
/// Listed first, so a field left at its default value holds MainMenu.
/// </summary>
public enum GameState
{
    MainMenu,
    InGame,
    MiniBoss
}
