using UnityEngine;

/// <summary>
/// Knows which power-up is running; None until the game starts one.
/// </summary>
public class PowerupManager : MonoBehaviour
{
    public static PowerupManager Instance = null;

    public PowerUpType currentActivePowerup = PowerUpType.None;

    private void Awake()
    {
        if (Instance == null) Instance = this;
    }
}
