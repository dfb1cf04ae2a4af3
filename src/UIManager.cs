using UnityEngine;

/// <summary>
/// Switches the 3D camera that renders characters over the UI, and hands out the main menu.
/// </summary>
public class UIManager : MonoBehaviour
{
    public static UIManager Instance = null;
    /// <summary>
    /// The main menu's upgrades panel, which also starts a run.
    /// </summary>
    public static UI_Upgrades UI_MainMenu = null;

    [Header("Hookups")]
    [SerializeField] private GameObject camera3D;
    [SerializeField] private UI_Upgrades mainMenu;

    private void Awake()
    {
        if (Instance == null) Instance = this;
        UI_MainMenu = mainMenu;
    }

    public void Toggle3DCamera(bool _newState)
    {
        camera3D.SetActive(_newState);
    }
}
