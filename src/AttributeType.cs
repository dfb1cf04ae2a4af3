public enum AttributeType
{
    Damage,
    BatteryLength,
    BatteryLife,
    CriticalHit
}
