using System;

/// <summary>
/// Tuning for one upgradable attribute: the multiplier gained per level, the cap (0: no cap), and the cost of
/// the first level and how it grows with each one.
/// </summary>
[Serializable]
public class UpgradeIncrement
{
    public float increment = 0.1f;
    public float maxUpgradeAmount;
    public int baseCost = 10;
    public float costGrowth = 1.15f;
}
