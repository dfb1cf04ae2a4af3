/*
 * Shows and hides panels by indexing a serialized array with PanelID, so the array's order must
 * follow the enum.
 */
using UnityEngine;

/// <summary>
/// Turns the game's main panels on and off.
/// </summary>
public class PanelManager : MonoBehaviour
{
    public static PanelManager Instance = null;

    [Header("Panels, by PanelID")]
    [SerializeField] private GameObject[] panels;

    private void Awake()
    {
        if (Instance == null) Instance = this;
    }

    public void SwitchToScreen(PanelID _from, PanelID _to)
    {
        // The old panel is disabled first, so passing the same id twice leaves that panel on.
        DisableScreen(_from);
        EnableScreen(_to);
    }

    public void DisableScreen(PanelID _id)
    {
        panels[(int)_id].SetActive(false);
    }

    public void EnableScreen(PanelID _id)
    {
        panels[(int)_id].SetActive(true);
    }
}
