/// <summary>
/// The ways a store item can be bought or unlocked.
/// </summary>
public enum PurchaseType
{
    Coins,
    IAP,
    Ads,
    Distance
}
