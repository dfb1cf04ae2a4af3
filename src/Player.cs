/*
 * A single Player holds the UpgradeSystem and each attribute's tuning. GetUpgradeIncrement gives
 * that tuning to the cost and multiplier code in GameManager and UpgradeSystem.
 */
using UnityEngine;

/// <summary>
/// The player's upgrades and their tuning per attribute.
/// </summary>
public class Player : MonoBehaviour
{
    public static Player Instance = null;

    public UpgradeSystem upgradeSystem = new UpgradeSystem();

    [Header("Upgrade Increments")]
    public UpgradeIncrement damageUpgradeIncrement;
    public UpgradeIncrement batteryLengthUpgradeIncrement;
    public UpgradeIncrement batteryLifeUpgradeIncrement;
    public UpgradeIncrement criticalUpgradeIncrement;

    private void Awake()
    {
        if (Instance == null) Instance = this;
    }

    public UpgradeIncrement GetUpgradeIncrement(AttributeType _type)
    {
        switch (_type)
        {
            case AttributeType.Damage: return damageUpgradeIncrement;
            case AttributeType.BatteryLength: return batteryLengthUpgradeIncrement;
            case AttributeType.BatteryLife: return batteryLifeUpgradeIncrement;
            // Any value not matched above, CriticalHit included, gets the critical tuning.
            default: return criticalUpgradeIncrement;
        }
    }
}
