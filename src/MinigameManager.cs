using UnityEngine;

/// <summary>
/// Starts the minigame that a tournament names; the run starts as the main menu starts it.
/// </summary>
public class MinigameManager : MonoBehaviour
{
    public enum MinigameType
    {
        None
    }

    public static MinigameManager Instance = null;

    private MinigameData currentMinigame;

    private void Awake()
    {
        if (Instance == null) Instance = this;
    }

    public void StartMinigame(MinigameData _data)
    {
        currentMinigame = _data;
        UIManager.UI_MainMenu.StartGame();
    }
}
