/*
 * Exercises the upgrades panel from a fresh game: coins are given through CurrencyManager, the
 * panel is shown, and its title, description, cost, level, buy button and tab counters are read
 * back as upgrades are bought. The level shown is one above the number of upgrades bought, so [1]
 * with none and [2] after the first. Two tests start a run with Play, where tabs also open and
 * close the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UpgradeTests : GameTest
{
    private const string menu = "Canvas/Upgrades/";

    /// <summary>
    /// Reads a tab's badge, the count the panel shows as affordable for that attribute.
    /// </summary>
    private string Count(string tab) => Text(menu + "Tabs/" + tab + "/CounterIcon/Count");

    private void Open(int coins)
    {
        // Coins are added first, and the panel is then switched off and on so it refreshes against
        // the new balance.
        CurrencyManager.AddCurrency(coins);
        Do("call Canvas/Upgrades GameObject SetActive false");
        Do("call Canvas/Upgrades GameObject SetActive true");
    }

    [Fact]
    public void OpeningThePanelShowsTheSelectedAttributeAndWhatIsAffordable()
    {
        // With 100 coins, Damage is the tab selected by default, at level [1] costing 10.
        Open(100);
        Assert.Equal("Damage", Text(menu + "Title"));
        Assert.Equal("Torch damage 100.0%", Text(menu + "Description"));
        Assert.Equal("10", Text(menu + "Cost"));
        Assert.Equal("[1]", Text(menu + "Level"));
        Assert.True(Get<Button>(menu + "Upgrade").interactable);
        Assert.Equal(new[] { "6", "4", "4", "1" }, new[] { Count("Damage"), Count("Length"), Count("Life"), Count("Critical") });
        Assert.True(Get<Animator>(menu + "Tabs/Critical").GetBool("Afford"));
    }

    [Fact]
    public void PickingATabShowsThatAttributeAndInARunOpensAndClosesTheMenu()
    {
        // No coins were given here, so Critical's cost of 50 is out of reach and its button is
        // off.
        Do("click " + menu + "Tabs/Critical");
        Assert.Equal("Critical Hit", Text(menu + "Title"));
        Assert.Equal("50", Text(menu + "Cost"));
        Assert.True(Get<Animator>(menu + "Tabs/Critical").GetBool("Selected"));
        Assert.False(Get<Button>(menu + "Upgrade").interactable);

        // Once a run has started, a tab click also slides the panel Up. Clicking the selected tab
        // again sends it Down and clears Selected.
        Do("click Canvas/MainMenu/Play");
        Do("click " + menu + "Tabs/Life");
        Assert.Equal("Up", Get<Animator>(menu + "UpgradesPanel").currentState);
        Assert.Equal("Battery Life", Text(menu + "Title"));
        Do("click " + menu + "Tabs/Life");
        Assert.Equal("Down", Get<Animator>(menu + "UpgradesPanel").currentState);
        Assert.False(Get<Animator>(menu + "Tabs/Life").GetBool("Selected"));
    }

    [Fact]
    public void BuyingAnUpgradeSpendsCoinsAndRaisesTheLevel()
    {
        // 15 coins buy the first Damage level for 10, leaving 5. The next level costs 11 and
        // raises damage from 100.0% to 110.0%, so the button turns off.
        Open(15);
        Do("click " + menu + "Upgrade");
        Assert.Equal(5, Coins);
        Assert.Equal(1, Player.Instance.upgradeSystem.DamageCounter);
        Assert.Equal("[2]", Text(menu + "Level"));
        Assert.Equal("11", Text(menu + "Cost"));
        Assert.Equal("Torch damage 110.0%", Text(menu + "Description"));
        Assert.False(Get<Button>(menu + "Upgrade").interactable);
        // Calling PurchaseUpgrade directly, past the disabled button, still spends and buys
        // nothing.
        Do("call Canvas/Upgrades UI_Upgrades PurchaseUpgrade");
        Assert.Equal(5, Coins);
        Assert.Equal(1, Player.Instance.upgradeSystem.DamageCounter);
    }

    [Fact]
    public void StartingARunSwitchesToTheHud()
    {
        Do("click Canvas/MainMenu/Play");
        Assert.True(GameManager.IsCurrentGameState(GameState.InGame));
        Assert.False(Active("Canvas/MainMenu"));
        Assert.True(Active("Canvas/HUD"));
    }

    [Fact]
    public void AffordableCountsFollowTheCoinsInEachCheck()
    {
        // Counts are recomputed whenever coins change, with no reopening. 100 coins give 6 and 150
        // give 8. Buying one for 10 leaves 7, and at 50 coins Damage shows 3 while Critical,
        // costing exactly 50, still shows 1.
        Open(100);
        Assert.Equal("6", Count("Damage"));
        CurrencyManager.AddCurrency(50);
        Assert.Equal("8", Count("Damage"));
        Do("click " + menu + "Upgrade");
        Assert.Equal("7", Count("Damage"));
        CurrencyManager.RemoveCurrency(90);
        Assert.Equal("3", Count("Damage"));
        Assert.Equal("1", Count("Critical"));
        CurrencyManager.RemoveCurrency(50);
        // At zero coins Critical's badge is hidden, and a very large balance shows as "!".
        Assert.False(Active(menu + "Tabs/Critical/CounterIcon"));
        CurrencyManager.AddCurrency(new Keiwando.BigInteger.BigInteger(1000000000000));
        Assert.Equal("!", Count("Damage"));
    }

    [Fact]
    public void AnAttributeAtItsCapIsMaxedAndOneWithoutACapNeverIs()
    {
        Open(1000000);
        var upgrades = Player.Instance.upgradeSystem;
        // Each capped attribute is raised directly to its last level (Damage 5, Battery Life 2,
        // Critical Hit 10). The final click then shows [MAX], turns the button off and hides the
        // badge.
        foreach (var (type, tab, levels) in new[] { (AttributeType.Damage, "Damage", 5), (AttributeType.BatteryLife, "Life", 2), (AttributeType.CriticalHit, "Critical", 10) })
        {
            for (int i = 0; i < levels - 1; i++) upgrades.UpgradeAttribute(type);
            Do("click " + menu + "Tabs/" + tab);
            Assert.Equal("[" + levels + "]", Text(menu + "Level"));
            Do("click " + menu + "Upgrade");
            Assert.Equal("[MAX]", Text(menu + "Level"));
            Assert.False(Get<Button>(menu + "Upgrade").interactable);
            Assert.False(Active(menu + "Tabs/" + tab + "/CounterIcon"));
        }
        // Battery Length has no cap: after 30 upgrades it reads [31] and can still be bought.
        for (int i = 0; i < 30; i++) upgrades.UpgradeAttribute(AttributeType.BatteryLength);
        Do("click " + menu + "Tabs/Length");
        Assert.Equal("[31]", Text(menu + "Level"));
        Assert.True(Get<Button>(menu + "Upgrade").interactable);
    }
}
