/*
 * Drives the store screen through the example host from a fresh game start, checking what it shows
 * for characters and torches and what each action saves. Most tests first put state in place with
 * SaveData or direct UI_Store calls. They then open the store from the main-menu button and step
 * through items with Next and Previous. Results are read back from the objects under Canvas/Store
 * and from SaveData, DataManager and the host's log. Items follow the DataManager load order
 * checked at the end: Rookie, Ranger, Legend for characters.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StoreTests : GameTest
{
    private const string store = "Canvas/Store/";

    /// <summary>
    /// Counts the item objects built into the scroll content. Each list here has three, so a larger
    /// count after reopening would mean items were built twice.
    /// </summary>
    private int Items => Rows(store + "Scroll/Content");

    [Fact]
    public void OpeningTheStoreListsTheCharactersCentredOnTheEquippedOne()
    {
        // The id and its list position are saved together; the store centres on the saved item,
        // here Legend at index 2.
        SaveData.SetCurrentCharacterString("char_legend");
        SaveData.SetCurrentCharacterIndex(2);
        Do("click Canvas/MainMenu/StoreButton");
        Assert.Equal(3, Items);
        Assert.Equal("Legend", Text(store + "Name"));
        Assert.True(Active(store + "Legendary") && !Active(store + "Common") && Active(store + "Equipped"));
        // The 3D preview camera is on while the store is open, and the Owl object is off.
        Assert.True(Active("Camera3D") && !Active("Owl"));

        // Moving to Ranger and closing without equipping does not stick: on reopening the store
        // again has three items and centres on the saved Legend, not the last one shown.
        Do("click " + store + "Previous");
        Do("click " + store + "Close");
        Assert.False(Active("Camera3D"));
        Do("click Canvas/MainMenu/StoreButton");
        Do("wait 0.1");
        Assert.Equal(3, Items);
        Assert.Equal("Legend", Text(store + "Name"));
    }

    [Fact]
    public void SwipingShowsTheItemAndHowItUnlocks()
    {
        Do("click Canvas/MainMenu/StoreButton");
        // With nothing saved the store starts on Rookie, so one Next reaches Ranger. Ranger is
        // locked, so its unlock distance shows in place of Equip.
        Do("click " + store + "Next");
        Assert.Equal("Ranger", Text(store + "Name"));
        Assert.True(Active(store + "Rare") && Active(store + "UnlockAt") && !Active(store + "Equip"));
        Assert.Equal("Unlock at 3m", Text(store + "UnlockAt/Text"));
        // After a short wait the centred item is at full scale and its neighbour has shrunk to
        // 0.7.
        Do("wait 0.1");
        Assert.Equal(1f, host.Find(store + "Scroll/Content/CharacterItem(Clone)#2").transform.localScale.x);
        Assert.Equal(0.7f, host.Find(store + "Scroll/Content/CharacterItem(Clone)#1").transform.localScale.x);
    }

    [Fact]
    public void EquippingTheCentredItemSavesIt()
    {
        // Unlocking before the store opens means Ranger is built with Equip instead of its unlock
        // distance.
        UI_Store.UnlockCharacter((CharacterLoaderScriptable)host.Scene.Assets["char_ranger"]);
        Do("click Canvas/MainMenu/StoreButton");
        Do("click " + store + "Next");
        Assert.True(Active(store + "Equip") && !Active(store + "UnlockAt"));
        // Equip saves the id and Ranger's index 1, then swaps Equip for Equipped.
        Do("click " + store + "Equip");
        Assert.Equal("char_ranger", SaveData.GetCurrentCharacterString());
        Assert.Equal(1, SaveData.GetCurrentCharacterIndex());
        Assert.True(Active(store + "Equipped") && !Active(store + "Equip"));
    }

    [Fact]
    public void SwitchingListsRebuildsTheStoreForThatKind()
    {
        SaveData.SetCurrentTorchString("torch_ember");
        SaveData.SetCurrentTorchIndex(1);
        Do("click Canvas/MainMenu/StoreButton");
        // The Torches tab replaces the character items with torch items and centres on the saved
        // Ember at index 1.
        Do("click " + store + "Torches");
        Assert.Equal(3, Items);
        Assert.NotNull(host.Find(store + "Scroll/Content/TorchItem(Clone)"));
        Assert.Equal("Ember", Text(store + "Name"));
        // The tab highlight is the Animator's Selected flag, set on the chosen tab and cleared on
        // the other.
        Assert.True(Get<Animator>(store + "Torches").GetBool("Selected") && !Get<Animator>(store + "Characters").GetBool("Selected"));
        Assert.Equal(1f, Get<Image>(store + "Scroll/Content/TorchItem(Clone)").color.r);

        // No character was saved in this test, so the character list centres on Rookie.
        Do("click " + store + "Characters");
        Assert.Equal(3, Items);
        Assert.Equal("Rookie", Text(store + "Name"));
        Assert.True(Get<Animator>(store + "Characters").GetBool("Selected"));
    }

    [Fact]
    public void BuyingWithRealMoneyFailsAndSaysSo()
    {
        Do("click Canvas/MainMenu/StoreButton");
        Do("click " + store + "Next");
        // In this host the real-money purchase fails: only the popup appears and Ranger stays
        // locked.
        Do("call Canvas/Store UI_Store PurchaseIAP");
        Assert.Equal("Purchase Failed", Text("Canvas/Popups/Default/Title"));
        Assert.Equal(CharacterStoreState.Locked, SaveData.IsCharacterUnlocked("char_ranger"));
        Do("click Canvas/Popups/Default/Confirm");
        Assert.False(Active("Canvas/Popups/Default"));
    }

    [Fact]
    public void WatchingAdsUpToTheCostUnlocksAndEquips()
    {
        Do("click Canvas/MainMenu/StoreButton");
        Do("click " + store + "Next");
        // ShowWatchAd asks first, and Cancel leaves the watched count at zero.
        Do("call Canvas/Store UI_Store ShowWatchAd");
        Assert.Equal("Watch an ad to get closer to unlocking this character?", Text("Canvas/Popups/YesNo/Message"));
        Do("click Canvas/Popups/YesNo/Cancel");
        Assert.Equal(0, SaveData.GetItemAdsWatched("char_ranger"));

        // Each confirmed ad adds one to Ranger's count, shown in AdsCurrent. Two of the needed
        // three are not enough.
        for (int i = 1; i <= 2; i++)
        {
            Do("call Canvas/Store UI_Store ShowWatchAd");
            Do("click Canvas/Popups/YesNo/Confirm");
            Assert.Equal(i.ToString(), Text(store + "AdsCurrent"));
        }
        Assert.Equal(CharacterStoreState.Locked, SaveData.IsCharacterUnlocked("char_ranger"));
        // The third ad reaches the target of 3, the same number as Ranger's 3m unlock distance.
        // Ranger is then unlocked and equipped at once.
        Do("call Canvas/Store UI_Store ShowWatchAd");
        Do("click Canvas/Popups/YesNo/Confirm");
        Assert.Equal(CharacterStoreState.Unlocked, SaveData.IsCharacterUnlocked("char_ranger"));
        Assert.Equal("char_ranger", SaveData.GetCurrentCharacterString());
        Assert.True(Active(store + "Equipped"));
        Assert.Equal("3", Text(store + "AdsTarget"));

        // For Ember the target is 1500, its unlock distance. One ad only counts towards it, and
        // the equipped torch stays torch_classic.
        Do("click " + store + "Torches");
        Do("click " + store + "Next");
        Do("call Canvas/Store UI_Store ShowWatchAd");
        Do("click Canvas/Popups/YesNo/Confirm");
        Assert.Equal(1, SaveData.GetItemAdsWatched("torch_ember"));
        Assert.Equal("1", Text(store + "AdsCurrent"));
        Assert.Equal("1500", Text(store + "AdsTarget"));
        Assert.Equal("torch_classic", SaveData.GetCurrentTorchString());
    }

    [Fact]
    public void EquippingByStoreIdSavesItAndRebuildsThePreview()
    {
        // SelectCharacter takes either kind of id. A character id saves the character and its
        // index and rebuilds the preview model under CharacterParent.
        Do("call - UI_Store SelectCharacter char_legend");
        Assert.Equal("char_legend", SaveData.GetCurrentCharacterString());
        Assert.Equal(2, SaveData.GetCurrentCharacterIndex());
        Assert.NotNull(host.Find("CharacterPreview/CharacterParent/ArtLegend(Clone)"));

        // A torch id goes to the torch save instead, here Frost at index 2.
        Do("call - UI_Store SelectCharacter torch_frost");
        Assert.Equal("torch_frost", SaveData.GetCurrentTorchString());
        Assert.Equal(2, SaveData.GetCurrentTorchIndex());
    }

    [Fact]
    public void UnlockingSavesAndReportsIt()
    {
        // Do returns the host's log for the command, so joining both results collects the
        // achievement and analytics lines written while unlocking.
        string log = Do("call - UI_Store UnlockTorch torch_ember") + Do("call - UI_Store UnlockCharacter char_legend");
        Assert.Equal(TorchStoreState.Unlocked, SaveData.IsTorchUnlocked("torch_ember"));
        // Unlocking a character also sets its loaded asset to Unlocked and sets the
        // first-character flag.
        Assert.Equal(CharacterLockState.Unlocked, ((CharacterLoaderScriptable)host.Scene.Assets["char_legend"]).lockState);
        Assert.True(SaveData.IsFirstCharacterUnlocked());
        Assert.Contains("[achievement] UnlockTorch", log);
        Assert.Contains("[analytics] Character Purchased {Character Name: char_legend, Character Rarity: Legendary}", log);
    }

    [Fact]
    public void TorchListShowsEquippedEquipOrItsUnlockDistance()
    {
        // Only Frost is unlocked. So the default torch shows Equipped, Ember is locked at 1500m,
        // and Frost shows Equip.
        UI_Store.UnlockTorch((TorchLoadScriptable)host.Scene.Assets["torch_frost"]);
        Do("click Canvas/MainMenu/StoreButton");
        Do("click " + store + "Torches");
        Assert.True(Active(store + "Equipped") && !Active(store + "UnlockAt"));
        Do("click " + store + "Next");
        Assert.True(Active(store + "UnlockAt") && !Active(store + "Equip") && !Active(store + "Equipped"));
        Assert.Equal("Unlock at 1500m", Text(store + "UnlockAt/Text"));
        Do("click " + store + "Next");
        Assert.True(Active(store + "Equip") && !Active(store + "UnlockAt"));
        // On Frost the unlock label is hidden but still holds Ember's text, since the label is
        // only rewritten for locked items.
        Assert.Equal("Unlock at 1500m", Text(store + "UnlockAt/Text"));
    }

    [Fact]
    public void LoadOrdersGiveTheStoreOrderAndSavedUnlocksComeBack()
    {
        // These tables come from the load order: list order, each id's index and each milestone
        // distance.
        Assert.Equal(new[] { "char_rookie", "char_ranger", "char_legend" }, DataManager.characterStrings);
        Assert.Equal(1, DataManager.torchIDs["torch_ember"]);
        Assert.Equal(5000, DataManager.charMilestones["char_legend"]);
        Assert.Equal(CharacterLockState.Unlocked, DataManager.characterData["char_rookie"].lockState);

        // A second host starts the game again with Unlocked_torch_frost already saved by its setup
        // callback. Loading turns that key into Frost's unlocked state, while Ember, with no key,
        // stays locked.
        new Host(scene => PlayerPrefs.SetInt("Unlocked_torch_frost", 1));
        Assert.Equal(CharacterLockState.Unlocked, DataManager.torchData["torch_frost"].lockState);
        Assert.Equal(CharacterLockState.Locked, DataManager.torchData["torch_ember"].lockState);
    }
}
