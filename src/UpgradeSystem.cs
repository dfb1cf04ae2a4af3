using System;
using UnityEngine;
using Keiwando.BigInteger;

/// <summary>
/// The levels bought per attribute, kept in PlayerPrefs, and what they give: each level adds the attribute's
/// increment to a multiplier that starts at 1.
/// </summary>
[Serializable]
public class UpgradeSystem
{
    private const string counterKey = "UpgradeCounter_";

    public int DamageCounter => GetCounter(AttributeType.Damage);
    public int BatteryLengthCounter => GetCounter(AttributeType.BatteryLength);
    public int BatteryLifeCounter => GetCounter(AttributeType.BatteryLife);
    public int CriticalCounter => GetCounter(AttributeType.CriticalHit);

    public float DamageMultiplier => GetMultiplierForUI(AttributeType.Damage);
    public float BatteryLengthMultiplier => GetMultiplierForUI(AttributeType.BatteryLength);
    public float BatteryLifeMultiplier => GetMultiplierForUI(AttributeType.BatteryLife);
    public float CriticalMultiplier => GetMultiplierForUI(AttributeType.CriticalHit);

    public float GetMultiplierForUI(AttributeType _type)
    {
        return 1f + GetCounter(_type) * Player.Instance.GetUpgradeIncrement(_type).increment;
    }

    public BigInteger GetCurrentCost(AttributeType _type)
    {
        return GameManager.Instance.GetUpgradeCost(GetCounter(_type), _type);
    }

    public void UpgradeAttribute(AttributeType _type)
    {
        PlayerPrefs.SetInt(counterKey + _type, GetCounter(_type) + 1);
    }

    /// <summary>
    /// The owl's reward: the cost of the cheapest next upgrade.
    /// </summary>
    public BigInteger CalculateRewardForOwl()
    {
        BigInteger cheapest = GetCurrentCost(AttributeType.Damage);
        for (AttributeType i = AttributeType.BatteryLength; i <= AttributeType.CriticalHit; i++)
        {
            BigInteger cost = GetCurrentCost(i);
            if (cost < cheapest) cheapest = cost;
        }
        return cheapest;
    }

    private int GetCounter(AttributeType _type)
    {
        return PlayerPrefs.GetInt(counterKey + _type, 0);
    }
}
