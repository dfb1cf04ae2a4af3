using System;
using UnityEngine;
using Keiwando.BigInteger;

/// <summary>
/// The game's state, and the number rules shared by the UI: currency text, upgrade costs and multiplying big
/// numbers by a float.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance = null;

    [Header("State")]
    [SerializeField] private GameState currentGameState = GameState.MainMenu;

    private void Awake()
    {
        if (Instance == null) Instance = this;
    }

    public void StartGame()
    {
        currentGameState = GameState.InGame;
    }

    public static bool IsCurrentGameState(params GameState[] _states)
    {
        return Array.IndexOf(_states, Instance.currentGameState) >= 0;
    }

    public string GetCurrencyForUI(BigInteger _amount)
    {
        return _amount.ToString();
    }

    /// <summary>
    /// The attribute's base cost times its cost growth to the power of the level, rounded down.
    /// </summary>
    public BigInteger GetUpgradeCost(int _level, AttributeType _type)
    {
        UpgradeIncrement increment = Player.Instance.GetUpgradeIncrement(_type);
        return new BigInteger(increment.baseCost * Math.Pow(increment.costGrowth, _level));
    }

    /// <summary>
    /// The value times the multiplier (to four decimal places), rounded down.
    /// </summary>
    public static BigInteger MultiplierBigIntByFloat(BigInteger _value, float _multiplier)
    {
        return _value * new BigInteger((long)Math.Round(_multiplier * 10000d)) / 10000;
    }
}
