/*
 * Runs an upgrade panel for four attributes, Damage, BatteryLength, BatteryLife and CriticalHit,
 * chosen by tab. It shows the chosen attribute's title, tint, bonus text, next level and cost, and
 * buys one level at a time with CurrencyManager. Levels, multipliers and costs come from
 * Player.Instance.upgradeSystem and GameManager. CheckIfAnythingAffordable lights each tab's badge
 * and counts through GetAffordableAmount how many successive levels the balance covers. It keeps
 * running totals so later checks can grow or shrink the count instead of recounting.
 * currentAttribute and the cached cost are shared by the display, the buy button and
 * PurchaseUpgrade.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Keiwando.BigInteger;

public class UI_Upgrades : MonoBehaviour
{
    [SerializeField] private Animator upgradesAnim;

    [Header("Upgrade Tabs Animators")]
    [SerializeField] private Animator strengthButtonAnimator;
    [SerializeField] private Animator lengthButtonAnimator;
    [SerializeField] private Animator lifeButtonAnimator;
    [SerializeField] private Animator criticalButtonAnimator;

    [Header("Counter Icons")]
    [SerializeField] private GameObject strengthCounterIcon;
    [SerializeField] private GameObject lengthCounterIcon;
    [SerializeField] private GameObject lifeCounterIcon;
    [SerializeField] private GameObject criticalCounterIcon;

    [Header("Counter Text")]
    [SerializeField] private Text strengthCounterText;
    [SerializeField] private Text lengthCounterText;
    [SerializeField] private Text lifeCounterText;
    [SerializeField] private Text criticalCounterText;

    [Header("Tints")]
    [SerializeField] private Image upgradeTopTrimImage;
    [SerializeField] private Image upgradeBGTintImage;

    [Header("Upgrade Colours")]
    [SerializeField] private Color upgStrengthColor;
    [SerializeField] private Color upgLengthColor;
    [SerializeField] private Color upgLifeolor;
    [SerializeField] private Color upgCriticalColor;

    [Header("Upgrade Info")]
    [SerializeField] private Animator upgradeButtonAnim;
    [SerializeField] private Button upgradeButton;
    [SerializeField] private Text upgradeTitleText;
    [SerializeField] private Text upgradeDescriptionText;
    [SerializeField] private Text upgradeCostText;
    [SerializeField] private Text upgradeAmountText;
    
    /// <summary>
    /// Tab the panel shows. Only AdjustUpgradeInfo sets it; UpdatePurchaseButton, PurchaseUpgrade
    /// and CalculateCurrentUpgradeCost read it.
    /// </summary>
    internal AttributeType currentAttribute;

    /// <summary>
    /// Cost of the next level of currentAttribute, refreshed by CalculateCurrentUpgradeCost each
    /// time AdjustUpgradeInfo runs. Both the affordability check and the charge in PurchaseUpgrade
    /// use this cached value.
    /// </summary>
    private BigInteger currentUpgradeCost;
    /// <summary>
    /// Per attribute, indexed by (int)AttributeType: affordableUpgradeCounts is the number of levels
    /// currently affordable, and currentAffordability is their summed cost.
    /// </summary>
    private int[] affordableUpgradeCounts = new int[4];
    /// <summary>
    /// Elements start null. GetAffordableAmount fills all four with zero on first use, testing
    /// element 0 only.
    /// </summary>
    private BigInteger[] currentAffordability = new BigInteger[4];

    /// <summary>
    /// Mirrors whether the panel was last animated up. It is consulted only while the game state is
    /// InGame or MiniBoss.
    /// </summary>
    public bool menuActive;
    /// <summary>
    /// True until the first CheckIfAnythingAffordable call, which fills every counter text once
    /// whether or not its level is affordable.
    /// </summary>
    bool firstCheck = true;

    /// <summary>
    /// Redraws the shown tab and all badges each time the panel is enabled, so balance or level
    /// changes made while it was hidden appear.
    /// </summary>
    private void OnEnable()
    {
        AdjustUpgradeInfo(currentAttribute);
        CheckIfAnythingAffordable();
    }

    public void StartGame()
    {
        GameManager.Instance.StartGame();
        PanelManager.Instance.SwitchToScreen(PanelID.MainMenu, PanelID.HUD);
    }

    /// <summary>
    /// Closing also clears the Selected flag on all four tabs; opening leaves them for
    /// AdjustUpgradeInfo to set. The Up or Down state restarts from time 0 on each call.
    /// </summary>
    public void ToggleUpgradeMenu(bool _enabled)
    {
        //Deselect tabs
        if (!_enabled)
        {
            strengthButtonAnimator.SetBool("Selected", false);
            lengthButtonAnimator.SetBool("Selected", false);
            lifeButtonAnimator.SetBool("Selected", false);
            criticalButtonAnimator.SetBool("Selected", false);
        }

        upgradesAnim.Play(_enabled ? "Up" : "Down", 0, 0);
        menuActive = _enabled;
    }

    /// <summary>
    /// _index is the integer value of an AttributeType. While in InGame or MiniBoss, a closed panel
    /// opens and shows the tab. Pressing the tab already shown on an open panel closes it and
    /// returns without redrawing. In any other state the tab only switches which attribute is
    /// shown.
    /// </summary>
    public void SetTabActive(int _index)
    {
        AttributeType tabType = (AttributeType)_index; 

        if (GameManager.IsCurrentGameState(GameState.InGame, GameState.MiniBoss))
        {
            if (!menuActive)
            {
                ToggleUpgradeMenu(true);
            }
            else
            {
                if (currentAttribute == tabType)
                {
                    ToggleUpgradeMenu(false);
                    return;
                }
            }
        }

        AdjustUpgradeInfo(tabType);
    }

    /// <summary>
    /// Clears all four tab flags first, so exactly the chosen tab ends up Selected. It then fills
    /// the title, tints, bonus text and level label for that attribute. An AttributeType outside
    /// the four cases updates cost and button but leaves every tab unselected.
    /// </summary>
    private void AdjustUpgradeInfo(AttributeType _type)
    {
        currentAttribute = _type;
        strengthButtonAnimator.SetBool("Selected", false);
        lengthButtonAnimator.SetBool("Selected", false);
        lifeButtonAnimator.SetBool("Selected", false);
        criticalButtonAnimator.SetBool("Selected", false);

        //Grab the cost our of the UpgradeSystem
        CalculateCurrentUpgradeCost();

        //Set the Cost text
        upgradeCostText.text = GameManager.Instance.GetCurrencyForUI(currentUpgradeCost);

        // Must follow CalculateCurrentUpgradeCost, since UpdatePurchaseButton tests the cached
        // currentUpgradeCost.
        UpdatePurchaseButton();

        UpgradeSystem upgradeRef = Player.Instance.upgradeSystem;

        switch (_type)
        {
            case AttributeType.Damage:
                strengthButtonAnimator.SetBool("Selected", true);
                upgradeTitleText.text = LocManager.instance.Get(LocIDs.Generic_Damage);
                upgradeTopTrimImage.color = upgStrengthColor;
                upgradeBGTintImage.color = upgStrengthColor;
                // Rounded to a whole percentage before the one-decimal format. A multiplier of
                // 0.1234 gives 12.34, rounds to 12 and shows "12.0".
                float damageMultiply = (Mathf.RoundToInt(Player.Instance.upgradeSystem.GetMultiplierForUI(AttributeType.Damage) * 100f));
                string damageText = LocManager.instance.Get(LocIDs.Upgrade_Damage).Replace("#", damageMultiply.ToString("F1"));
                upgradeDescriptionText.text = damageText;
                int damageCount = upgradeRef.DamageCounter;
                // Shows counter + 1 in brackets, so counter 4 shows [5]. A maxed attribute shows
                // [MAX] instead.
                upgradeAmountText.text = IsMaxedOut(AttributeType.Damage) ? "[MAX]" : "[" + (damageCount + 1).ToString() + "]";
                break;
            case AttributeType.BatteryLength:
                lengthButtonAnimator.SetBool("Selected", true);
                upgradeTitleText.text = LocManager.instance.Get(LocIDs.Generic_TorchLength);
                upgradeTopTrimImage.color = upgLengthColor;
                upgradeBGTintImage.color = upgLengthColor;
                float batteryLengthMultiply = (Mathf.RoundToInt(Player.Instance.upgradeSystem.GetMultiplierForUI(AttributeType.BatteryLength) * 100f));
                string lengthText = LocManager.instance.Get(LocIDs.Upgrade_Length).Replace("#", batteryLengthMultiply.ToString("F1"));
                upgradeDescriptionText.text = lengthText;
                int lengthCount = upgradeRef.BatteryLengthCounter;
                upgradeAmountText.text = IsMaxedOut(AttributeType.BatteryLength) ? "[MAX]" : "[" + (lengthCount + 1).ToString() + "]";
                break;
            case AttributeType.BatteryLife:
                lifeButtonAnimator.SetBool("Selected", true);
                upgradeTitleText.text = LocManager.instance.Get(LocIDs.Generic_BatteryLife);
                upgradeTopTrimImage.color = upgLifeolor;
                upgradeBGTintImage.color = upgLifeolor;
                float batteryLifeMultiple = (Mathf.RoundToInt(Player.Instance.upgradeSystem.GetMultiplierForUI(AttributeType.BatteryLife) * 100f));
                string batteryText = LocManager.instance.Get(LocIDs.Upgrade_Battery).Replace("#", batteryLifeMultiple.ToString("F1"));
                upgradeDescriptionText.text = batteryText;
                int batteryLifeCount = upgradeRef.BatteryLifeCounter;
                upgradeAmountText.text = IsMaxedOut(AttributeType.BatteryLife) ? "[MAX]" : "[" + (batteryLifeCount + 1).ToString() + "]";
                break;
            case AttributeType.CriticalHit:
                criticalButtonAnimator.SetBool("Selected", true);
                upgradeTitleText.text = LocManager.instance.Get(LocIDs.Generic_CriticalHit);
                upgradeTopTrimImage.color = upgCriticalColor;
                upgradeBGTintImage.color = upgCriticalColor;
                // Unlike the other three tabs this value is not rounded first, so 0.1234 shows as
                // "12.3".
                float critMultiply = (Player.Instance.upgradeSystem.GetMultiplierForUI(AttributeType.CriticalHit) * 100f);
                string critText = LocManager.instance.Get(LocIDs.Upgrade_Critical).Replace("#", critMultiply.ToString("F1"));
                upgradeDescriptionText.text = critText;
                int critCount = upgradeRef.CriticalCounter;
                upgradeAmountText.text = IsMaxedOut(AttributeType.CriticalHit) ? "[MAX]" : "[" + (critCount + 1).ToString() + "]";
                break;
        }
    }

    /// <summary>
    /// Compares the attribute's current multiplier with the player's maxUpgradeAmount for it. A
    /// maximum of zero or less means no cap and returns false. With max 2.0 and current 2.0 the
    /// attribute counts as maxed. A type outside the four cases leaves both values at 0 and returns
    /// false.
    /// </summary>
    private bool IsMaxedOut(AttributeType _type)
    {
        float maxMultiple = 0f;
        float currentMultiple = 0f;

        UpgradeSystem upgrade = Player.Instance.upgradeSystem;
        switch (_type)
        {
            case AttributeType.Damage:
                maxMultiple = Player.Instance.damageUpgradeIncrement.maxUpgradeAmount;
                currentMultiple = upgrade.DamageMultiplier;
                break;
            case AttributeType.BatteryLength:
                maxMultiple = Player.Instance.batteryLengthUpgradeIncrement.maxUpgradeAmount;
                currentMultiple = upgrade.BatteryLengthMultiplier;
                break;
            case AttributeType.BatteryLife:
                maxMultiple = Player.Instance.batteryLifeUpgradeIncrement.maxUpgradeAmount;
                currentMultiple = upgrade.BatteryLifeMultiplier;
                break;
            case AttributeType.CriticalHit:
                maxMultiple = Player.Instance.criticalUpgradeIncrement.maxUpgradeAmount;
                currentMultiple = upgrade.CriticalMultiplier;
                break;
        }

        if (maxMultiple <= 0f) return false;

        if (currentMultiple >= maxMultiple)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Affordability sets the button first, then the max check overrides it, so a maxed attribute
    /// stays inactive and non-interactable even when its cost is affordable.
    /// </summary>
    public void UpdatePurchaseButton()
    {
        bool affordable = CurrencyManager.CanAfford(currentUpgradeCost);

        //Trigger "Inactive" anim for upgrade button when we can't afford
        upgradeButtonAnim.SetBool("Inactive", !affordable);
        upgradeButton.interactable = affordable;

        //Check if the Upgrade is maxed out
        if (IsMaxedOut(currentAttribute))
        {
            upgradeButtonAnim.SetBool("Inactive", true);
            upgradeButton.interactable = false;
        }
    }

    /// <summary>
    /// Checks the cached cost, raises the level, and then removes that same cached cost, which
    /// belongs to the level just bought. AdjustUpgradeInfo afterwards fetches the cost of the
    /// following level and redraws.
    /// </summary>
    public void PurchaseUpgrade()
    {

        if (!CurrencyManager.CanAfford(currentUpgradeCost)) return;

        //Upgrade the current item
        Player.Instance.upgradeSystem.UpgradeAttribute(currentAttribute);

        // Same fixed balance threshold as in CheckIfAnythingAffordable. Below it, the running
        // totals drop by one level's cost so the badge count stays in step; at or above it the
        // badges show "!" and the totals are not kept.
        if (!CurrencyManager.CanAfford(new BigInteger(1000000000000)))
        {
            AdjustAvailableUpgrades(currentAttribute, currentUpgradeCost);
        }

        //Remove Coins
        CurrencyManager.RemoveCurrency(currentUpgradeCost);

        AdjustUpgradeInfo(currentAttribute);

        AudioController.Play("UI_Purchase");
    }

    private void CalculateCurrentUpgradeCost()
    {
        currentUpgradeCost = Player.Instance.upgradeSystem.GetCurrentCost(currentAttribute);

    }

    /// <summary>
    /// Handles each attribute in turn. The tab's Afford flag is set only when its object is active,
    /// and is false for a maxed attribute. The badge shows when the next level is affordable and
    /// not maxed. Counter text is filled on the first call, and again whenever the next level is
    /// affordable. Below the fixed balance threshold that text is the count from
    /// GetAffordableAmount with _type; at or above it the text is "!" without counting. The return
    /// value is true if any next level is affordable.
    /// </summary>
    public bool CheckIfAnythingAffordable(CurrencyCheckType _type = CurrencyCheckType.Normal)
    {
        //Function to determine if the next upgrade for any affordable and if update the UI graphic

        //Temp bool to let us know if ANYTHING is affordable. This will be used for the Toggle button (e.g. turn red on HUD)
        bool somethingAffordable = false;

        //Hide all icons
        strengthCounterIcon.SetActive(false);
        lengthCounterIcon.SetActive(false);
        lifeCounterIcon.SetActive(false);
        criticalCounterIcon.SetActive(false);

        // Relies on the four attributes being consecutive enum values running from Damage to
        // CriticalHit.
        for (AttributeType i = AttributeType.Damage; i <= AttributeType.CriticalHit; i++)
        {
            BigInteger cost = Player.Instance.upgradeSystem.GetCurrentCost(i);
            bool affordable = CurrencyManager.CanAfford(cost);

            //if SOMETHING is affordable, set to true, This affects all Upgrade buttons we fall through.
            if (affordable) somethingAffordable = true;

            //Grab which item we're currently checking
            switch (i)
            {
                case AttributeType.Damage:
                    //Check if we're not maxed out first
                    if (strengthButtonAnimator.gameObject.activeSelf) strengthButtonAnimator.SetBool("Afford", IsMaxedOut(i) ? false : affordable);

                    // On the first call only, the count is taken even when nothing is affordable,
                    // so each badge starts with a number; under Normal that is 0.
                    if (firstCheck) strengthCounterText.text = GetAffordableAmount(i, _type).ToString();

                    if (affordable)
                    {
                        if (!CurrencyManager.CanAfford(new BigInteger(1000000000000)))
                        {
                            strengthCounterText.text = GetAffordableAmount(i, _type).ToString();
                        }
                        else
                        {
                            strengthCounterText.text = "!";
                        }
                    }

                    strengthCounterIcon.SetActive(IsMaxedOut(AttributeType.Damage) ? false : affordable);
                    break;
                case AttributeType.BatteryLength:
                    //Check if we're not maxed out first
                    if (lengthButtonAnimator.gameObject.activeSelf) lengthButtonAnimator.SetBool("Afford", IsMaxedOut(i) ? false : affordable);

                    if (firstCheck) lengthCounterText.text = GetAffordableAmount(i, _type).ToString();

                    if (affordable)
                    {
                        if (!CurrencyManager.CanAfford(new BigInteger(1000000000000)))
                        {
                            lengthCounterText.text = GetAffordableAmount(i, _type).ToString();
                        }
                        else
                        {
                            lengthCounterText.text = "!";
                        }
                    }

                    lengthCounterIcon.SetActive(IsMaxedOut(AttributeType.BatteryLength) ? false : affordable);
                    break;
                case AttributeType.BatteryLife:
                    //Check if we're not maxed out first
                    if (lifeButtonAnimator.gameObject.activeSelf) lifeButtonAnimator.SetBool("Afford", IsMaxedOut(i) ? false : affordable);

                    if (firstCheck) lifeCounterText.text = GetAffordableAmount(i, _type).ToString();

                    if (affordable)
                    {
                        if (!CurrencyManager.CanAfford(new BigInteger(1000000000000)))
                        {
                            lifeCounterText.text = GetAffordableAmount(i, _type).ToString();
                        }
                        else
                        {
                            lifeCounterText.text = "!";
                        }
                    }

                    lifeCounterIcon.SetActive(IsMaxedOut(AttributeType.BatteryLife) ? false : affordable);
                    break;
                case AttributeType.CriticalHit:
                    //Check if we're not maxed out first
                    if (criticalButtonAnimator.gameObject.activeSelf) criticalButtonAnimator.SetBool("Afford", IsMaxedOut(i) ? false : affordable);

                    if (firstCheck) criticalCounterText.text = GetAffordableAmount(i, _type).ToString();

                    if (affordable)
                    {
                        if (!CurrencyManager.CanAfford(new BigInteger(1000000000000)))
                        {
                            criticalCounterText.text = GetAffordableAmount(i, _type).ToString();
                        }
                        else
                        {
                            criticalCounterText.text = "!";
                        }
                    }

                    criticalCounterIcon.SetActive(IsMaxedOut(AttributeType.CriticalHit) ? false : affordable);

                    break;
            }
        }

        firstCheck = false;
        return somethingAffordable;
    }

    /// <summary>
    /// Counts how many consecutive levels above the attribute's current counter the balance can pay
    /// for in total. Normal resets the totals and walks forward from offset 0. Add continues
    /// forward from the stored count, keeping the totals. Remove walks back from the last counted
    /// level while the stored total is unaffordable. Under Normal, balance 100 and next costs 30,
    /// 40, 50 go: 30 fits, 70 fits, 120 does not, so the count is 2 and the total 70.
    /// </summary>
    private int GetAffordableAmount(AttributeType _type, CurrencyCheckType _checkType = CurrencyCheckType.Normal)
    {
        int attributeIndex = (int)_type;
        // Element 0 stands for the whole array, since all four elements are filled together just
        // below.
        if (currentAffordability[0] == null)
        {
            for (int i = 0; i < currentAffordability.Length; i++)
            {
                currentAffordability[i] = new BigInteger();
            }
        }

        //Setup our variables here
        int tickValue = 0;
        int upgCounter = 0;

        int startingPoint = 0;

        // Ends a forward walk at offset 999, so the stored count never passes 1000.
        int finishPoint = 1000;

        int next = 1;

        switch (_checkType)
        {
            case CurrencyCheckType.Add:
                startingPoint = affordableUpgradeCounts[attributeIndex];
                break;
            case CurrencyCheckType.Remove:
                startingPoint = affordableUpgradeCounts[attributeIndex] - 1;
                finishPoint = 0;
                next = -1;
                break;
            case CurrencyCheckType.Normal:
                currentAffordability[attributeIndex] = 0;
                affordableUpgradeCounts[attributeIndex] = 0;
                break;
        }

        //This will be the amount of levels the current item is AT RIGHT NOW
        for (int j = startingPoint; _checkType == CurrencyCheckType.Remove ? j >= finishPoint : j < finishPoint; j += next)
        {
            //Get the upgrade counter
            switch (_type)
            {
                case AttributeType.Damage:
                    upgCounter = Player.Instance.upgradeSystem.DamageCounter + j;
                    break;
                case AttributeType.BatteryLength:
                    upgCounter = Player.Instance.upgradeSystem.BatteryLengthCounter + j;
                    break;
                case AttributeType.BatteryLife:
                    upgCounter = Player.Instance.upgradeSystem.BatteryLifeCounter + j;
                    break;
                case AttributeType.CriticalHit:
                    upgCounter = Player.Instance.upgradeSystem.CriticalCounter + j;
                    break;
            }

            //Get the cost for that specific level
            BigInteger cost = GameManager.Instance.GetUpgradeCost(upgCounter, _type);

            switch (_checkType)
            {
                case CurrencyCheckType.Remove:
                    //If we cant afford the current amounts, we've hit the end of the amount we can affor at the current pace
                    if (!CurrencyManager.CanAfford(currentAffordability[attributeIndex]))
                    {
                        currentAffordability[attributeIndex] -= cost;
                        affordableUpgradeCounts[attributeIndex]--;

                        // The count is floored at zero.
                        if (affordableUpgradeCounts[attributeIndex] <= 0) affordableUpgradeCounts[attributeIndex] = 0;

                    }
                    else
                    {
                        return affordableUpgradeCounts[attributeIndex];
                    }

                    break;
                case CurrencyCheckType.Add:
                    //if we can afford the current amounts plus the next item we know we can afford up to this next value
                    if (CurrencyManager.CanAfford(cost + currentAffordability[attributeIndex]))
                    {
                        currentAffordability[attributeIndex] += cost;
                        affordableUpgradeCounts[attributeIndex]++;
                    }
                    else
                    {
                        return affordableUpgradeCounts[attributeIndex];
                    }
                    break;
                // Normal, and any other check type, uses the same forward test as Add.
                default:
                    if (CurrencyManager.CanAfford(cost + currentAffordability[attributeIndex]))
                    {
                        currentAffordability[attributeIndex] += cost;
                        affordableUpgradeCounts[attributeIndex]++;
                    }
                    else
                    {
                        return affordableUpgradeCounts[attributeIndex];
                    }
                    break;
            }
        }

        // Reached when the walk runs out of offsets without hitting an unaffordable or affordable
        // stop. A full forward walk returns up to 1000; a Remove walk can end with the count at 0.
        return affordableUpgradeCounts[attributeIndex];
    }

    /// <summary>
    /// Takes one bought level off the running totals by subtracting its cost and lowering the count
    /// by one. Count 2 with total 70, after buying the level that cost 30, becomes count 1 with
    /// total 40.
    /// </summary>
    public void AdjustAvailableUpgrades(AttributeType _type, BigInteger _cost)
    {
        int attributeIndex = (int)_type;

        currentAffordability[attributeIndex] -= _cost;
        affordableUpgradeCounts[attributeIndex]--;

    }
}
