using UnityEngine;
using Keiwando.BigInteger;

/// <summary>
/// The player's coins, kept in PlayerPrefs. After each change the main menu's upgrade counters are refreshed.
/// </summary>
public static class CurrencyManager
{
    private const string currencyKey = "Currency";

    private static BigInteger Currency
    {
        get { return new BigInteger(PlayerPrefs.GetString(currencyKey, "0")); }
        set { PlayerPrefs.SetString(currencyKey, value.ToString()); }
    }

    public static bool CanAfford(BigInteger _cost)
    {
        return Currency >= _cost;
    }

    public static void AddCurrency(BigInteger _amount)
    {
        Currency = Currency + _amount;
        UIManager.UI_MainMenu.CheckIfAnythingAffordable(CurrencyCheckType.Add);
    }

    public static void RemoveCurrency(BigInteger _amount)
    {
        Currency = Currency - _amount;
        UIManager.UI_MainMenu.CheckIfAnythingAffordable(CurrencyCheckType.Remove);
    }
}
