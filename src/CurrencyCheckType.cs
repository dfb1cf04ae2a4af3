/// <summary>
/// Tells the main menu's affordability check whether coins were just added or removed.
/// </summary>
public enum CurrencyCheckType
{
    Normal,
    Add,
    Remove
}
