using UnityEngine;

/// <summary>
/// Design settings: the store item and power-up effect prefabs, and the Duels prize rules.
/// </summary>
public class DesignManager : MonoBehaviour
{
    public static DesignManager Instance = null;

    [Header("Store Prefabs")]
    public GameObject characterItemPrefab;
    public GameObject torchItemPrefab;

    [Header("Power-up PFX")]
    public GameObject characterCoinPFX;
    public GameObject characterPowerPFX;
    public GameObject characterScorePFX;

    [Header("Duels Prizes")]
    public float firstPrizeOwlMultiplier;
    public float secondPrizeOwlMultiplier;
    public float thirdPrizeOwlMultiplier;
    public int firstPrizeMinimum;
    public int secondPrizeMinimum;
    public int thirdPrizeMinimum;

    private void Awake()
    {
        if (Instance == null) Instance = this;
    }
}
