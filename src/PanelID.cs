/// <summary>
/// Indexes PanelManager's panel array, so the inspector order must follow these values.
/// </summary>
public enum PanelID
{
    MainMenu,
    HUD,
    Duels
}
