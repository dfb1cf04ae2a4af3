/*
 * Drives a store screen that lists either characters or torches as items in a horizontal snapping
 * scroll list. It shows the focused item's name, rarity and action buttons, and records which item
 * is equipped. Item objects are spawned under one parent and tracked in activeObjects. Switching
 * lists destroys them, spawns the other kind, and sets the scroll position one frame later through
 * StartScroll. Each focus change from the scroll snapper goes through UpdateStoreUI, which reads
 * currentStoreState to pick character or torch data. Equipping, unlocking, in-app purchase and
 * rewarded ads all write through SaveData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_Store : MonoBehaviour
{
    [Header("Transform Hookups")]
    [SerializeField] private Transform charactersParent;

    [Header("Scroll Snapper")]
    [SerializeField] private HorizontalScrollSnap scrollSnap;

    [Header("UI Hookup")]
    [SerializeField] private Text characterNameText;

    [SerializeField] private GameObject rarityCommon, rarityRare, rarityLegendary;

    [Header("Buttons")]
    [SerializeField] private Button buyButtonCoins;
    [SerializeField] private Button buyButtonIAP, buyButtonAds, equipButton, equipedButton, charactersButton, torchesButton, unlockAtButton;

    [Header("Text")]
    [SerializeField] private Text adsCurrentText;
    [SerializeField] private Text adsTargetText, coinCostText, iapCostText, unlockAtText;

    /// <summary>
    /// Item last shown by UpdateStoreUI for its list. The purchase, ad and button-text methods read
    /// whichever of these two currentStoreState selects, so they rely on UpdateStoreUI having run
    /// for that list first.
    /// </summary>
    private CharacterLoaderScriptable currentCharacter;
    private TorchLoadScriptable currentTorch; 
    /// <summary>
    /// Decides which list, data tables and SaveData keys every method uses. SpawnAllCharacters and
    /// SpawnAllTorches set it, and SwitchStoreState sets it from a button's integer.
    /// </summary>
    private StoreState currentStoreState;
    /// <summary>
    /// Spawned item objects for the list now showing. A non-empty list is how OnEnable tells that
    /// the store was built before, so the items are reused rather than spawned again.
    /// </summary>
    private List<GameObject> activeObjects = new List<GameObject>();


    private void Awake()
    {
        // Subscribed once in Awake rather than in OnEnable, so reopening the screen does not add a
        // second handler, and every snap to a new item redraws the details panel.
        scrollSnap.OnValueChange += UpdateStoreUI;
    }

    private void OnEnable()
    {
        UIManager.Instance.Toggle3DCamera(true);
        OwlLogic.Instance.ToggleOwlState(false);

        if (activeObjects.Count > 0) //Store was open at some point before the UI was disabled
        {
            // Reopen path: restore the selected tab's animation and jump straight to the equipped
            // item of the list that was showing, without respawning anything.
            int index = 0;
            switch (currentStoreState)
            {
                case StoreState.Characters:
                    charactersButton.animator.Play("Selected_OnIdle", 0, 0);
                    charactersButton.animator.SetBool("Selected", true);
                    index = SaveData.GetCurrentCharacterIndex();
                    break;
                case StoreState.Torches:
                    torchesButton.animator.Play("Selected_OnIdle", 0, 0);
                    torchesButton.animator.SetBool("Selected", true);
                    index = SaveData.GetCurrentTorchIndex();
                    break;
            }
            UpdateStoreUI(index);
            scrollSnap.SetToTargetPos(index);

            return;
        }

        // First open always builds the character list, then scrolls to the equipped character
        // after the frame ends.
        SpawnAllCharacters();
        int newIndex = SaveData.GetCurrentCharacterIndex();
        StartCoroutine(StartScroll(newIndex));

    }

    private void OnDisable()
    {
        UIManager.Instance.Toggle3DCamera(false);
    }

    /// <summary>
    /// Spawns one store item per entry in DataManager.characterData and gives each its loop index
    /// i. The scroll index is later used directly as an index into DataManager.characterStrings, so
    /// position i must match entry i. The snapper and its ScrollShrink are refreshed only after
    /// every item is parented, so they see the whole list.
    /// </summary>
    public void SpawnAllCharacters()
    {
        currentStoreState = StoreState.Characters;
        for (int i = 0; i < DataManager.characterData.Count; i++)
        {
            GameObject charItem = Instantiate(DesignManager.Instance.characterItemPrefab);
            charItem.transform.SetParent(charactersParent, false);
            charItem.GetComponent<CharacterStoreItem>().InitCharacter(i);

            // Keeps sibling order equal to spawn order, so the item at scroll position i is the
            // one initialised with i.
            charItem.transform.SetAsLastSibling();

            activeObjects.Add(charItem);
        }

        scrollSnap.RefreshItemList();
        scrollSnap.GetComponent<ScrollShrink>().Initialize();
    }

    /// <summary>
    /// Takes a scroll index, looks up the item by its key string, then shows its name and one
    /// rarity badge. If the item's store_id equals the equipped id from SaveData, only the equipped
    /// marker shows. Otherwise all buy buttons are hidden, an unlocked item gets the equip button,
    /// and a locked one gets the unlock-at button. For example, a locked torch that is not equipped
    /// shows only unlockAtButton, with its text filled by SetButtonTexts.
    /// </summary>
    public void UpdateStoreUI(int _index)
    {
        //Check if we're viewing characters or torches currently

        if (currentStoreState == StoreState.Characters)
        {
            currentCharacter = DataManager.characterData[DataManager.characterStrings[_index]];
        }
        else if (currentStoreState == StoreState.Torches)
        {
            currentTorch = DataManager.torchData[DataManager.torchStrings[_index]];
        }

        bool isCharStore = currentStoreState == StoreState.Characters;

        characterNameText.text = isCharStore ? currentCharacter.characterName : currentTorch.torchDisplayName;
        CharacterRarity rarity = isCharStore ? currentCharacter.characterRarity : currentTorch.torchRarity;

        // Exactly one badge is active for the three named rarities; any other rarity value hides
        // all three.
        rarityCommon.SetActive(rarity == CharacterRarity.Common);
        rarityRare.SetActive(rarity == CharacterRarity.Rare);
        rarityLegendary.SetActive(rarity == CharacterRarity.Legendary);

        AudioController.Play("UI_Tick");

        string id = isCharStore ? currentCharacter.store_id : currentTorch.store_id;
        string currentID = isCharStore ? SaveData.GetCurrentCharacterString() : SaveData.GetCurrentTorchString();

        if (id == currentID)
        {
            unlockAtButton.gameObject.SetActive(false);
            buyButtonAds.gameObject.SetActive(false);
            buyButtonIAP.gameObject.SetActive(false);
            buyButtonCoins.gameObject.SetActive(false);
            equipButton.gameObject.SetActive(false);
            equipedButton.gameObject.SetActive(true);
        }
        else
        {
            bool isUnlocked = isCharStore ? currentCharacter.lockState == CharacterLockState.Unlocked : currentTorch.lockState == CharacterLockState.Unlocked;
            PurchaseType purchaseType = isCharStore ? currentCharacter.purchaseType : currentTorch.purchaseType;


            //Hide the Buy buttons
            buyButtonAds.gameObject.SetActive(false);
            buyButtonIAP.gameObject.SetActive(false);
            buyButtonCoins.gameObject.SetActive(false);
            unlockAtButton.gameObject.SetActive(!isUnlocked);

            //Hide the relevant purchase button and Unlock Equip button
            equipButton.gameObject.SetActive(isUnlocked);
            equipedButton.gameObject.SetActive(false);

            SetButtonTexts(purchaseType, isCharStore);
        }
    }

    /// <summary>
    /// Fills unlockAtText only for items SaveData reports as Locked. It replaces each '#' in the
    /// localised Unlock_Distance string with the value stored under the item's store_id in
    /// DataManager.charMilestones. For an unlocked item the text keeps whatever it held before.
    /// </summary>
    private void SetButtonTexts(PurchaseType _type, bool isCharStore)
    {
        CharacterRarity currentRarity = isCharStore ? currentCharacter.characterRarity : currentTorch.torchRarity;

        string storeID = currentStoreState == StoreState.Characters ? currentCharacter.store_id : currentTorch.store_id;

        if (isCharStore)
        {
            CharacterStoreState charLockState = SaveData.IsCharacterUnlocked(storeID);

            if (charLockState == CharacterStoreState.Locked)
            {
                string unlockAt = LocManager.instance.Get(LocIDs.Unlock_Distance).Replace("#", DataManager.charMilestones[storeID].ToString());
                unlockAtText.text = unlockAt;
            }
        }
        else
        {
            TorchStoreState torchLockState = SaveData.IsTorchUnlocked(storeID);

            if (torchLockState == TorchStoreState.Locked)
            {
                string unlockAt = LocManager.instance.Get(LocIDs.Unlock_Distance).Replace("#", DataManager.charMilestones[storeID].ToString());
                unlockAtText.text = unlockAt;
            }
        }
    }

    /// <summary>
    /// Equips the item at the snapper's current index in whichever list is showing, saving both its
    /// key string and its index, then redraws so the equipped marker appears.
    /// </summary>
    public void SelectCharacter()
    {
        int currentIndex = scrollSnap.GetCurrentIndex();

        switch (currentStoreState)
        {
            case StoreState.Characters:
                SaveData.SetCurrentCharacterString(DataManager.characterStrings[currentIndex]);
                SaveData.SetCurrentCharacterIndex(currentIndex);
                break;
            case StoreState.Torches:
                SaveData.SetCurrentTorchString(DataManager.torchStrings[currentIndex]);
                SaveData.SetCurrentTorchIndex(currentIndex);
                break;
        }

        UpdateStoreUI(currentIndex);
    }

    /// <summary>
    /// Equips by store id without the store being open. An id containing "char" is checked first
    /// and goes to the character slots, also refreshing the character hologram. An id containing
    /// "torch" goes to the torch slots, and any other id changes nothing. The index comes from
    /// DataManager.characterIDs or torchIDs, so the id must be one of their keys.
    /// </summary>
    public static void SelectCharacter(string _id)
    {
        if (_id.Contains("char")) //Character store item
        {
            SaveData.SetCurrentCharacterString(_id);
            int currentIndex = DataManager.characterIDs[_id];
            SaveData.SetCurrentCharacterIndex(currentIndex);

            //Update Character Hologram
            UICharacterSpawner.Instance.PopulateCharacter();
        }
        else if (_id.Contains("torch")) //Torch store item
        {
            SaveData.SetCurrentTorchString(_id);
            int currentIndex = DataManager.torchIDs[_id];
            SaveData.SetCurrentTorchIndex(currentIndex);
        }
    }

    /// <summary>
    /// Marks the character unlocked in SaveData and sets the first-unlock flag only if it is not
    /// yet set. It then counts one UnlockCharacter achievement step and sends a "Character
    /// Purchased" event carrying the store id and rarity. It does not equip anything.
    /// </summary>
    public static void UnlockCharacter(CharacterLoaderScriptable _character)
    {
        SaveData.UnlockCharacter(_character.store_id);

        if (!SaveData.IsFirstCharacterUnlocked()) SaveData.SetFirstCharacterUnlocked();

        AchievementManager.RegisterAchievement(AchievementType.UnlockCharacter, 0, 1);
        Dictionary<string, object> characterData = new Dictionary<string, object>();
        characterData.Add("Character Name", _character.store_id);
        characterData.Add("Character Rarity", _character.characterRarity);
        AnalyticsManager.PayloadCustomEvent("Character Purchased", characterData);
    }

    /// <summary>
    /// Same steps as UnlockCharacter for a torch, without the first-unlock flag.
    /// </summary>
    public static void UnlockTorch(TorchLoadScriptable _torch)
    {
        SaveData.UnlockTorch(_torch.store_id);

        AchievementManager.RegisterAchievement(AchievementType.UnlockTorch, 0, 1);
        Dictionary<string, object> torchData = new Dictionary<string, object>();
        torchData.Add("Torch Name", _torch.store_id);
        torchData.Add("Torch Rarity", _torch.torchRarity);
        AnalyticsManager.PayloadCustomEvent("Torch Purchased", torchData);
    }

    //Purchase button functions

    public void SelectPurchaseType()
    {
    }

    public void TriggerPurchasePopup()
    {

    }

    public void PurchaseCharacter()
    {
    }

    public void PurchaseIAP()
    {
        // The product id is "torchy_" followed by the focused item's store_id, so an item with
        // store_id x is requested as product torchy_x.
        string id = "torchy_" + (currentStoreState == StoreState.Characters ? currentCharacter.store_id : currentTorch.store_id);

        IAPManager.BuyProduct(id, PurchaseIAPSuccess, PurchaseIAPFailed);
    }

    private void PurchaseIAPSuccess(string _message)
    {
        Debug.Log("IAP Purchase Successful: " + _message);
    }

    private void PurchaseIAPFailed(string _message)
    {
        // Shows the Purcahse_Failed text with a Confirm_Ok button in the Default popup layout, or
        // queues it if another popup is open.
        var popupInfo = new PopupMessageBase.PopupInfo(LocIDs.Purcahse_Failed, null, LocIDs.Purcahse_Failed, LocIDs.Confirm_Ok, PopupWindowContainer.PopupIDs.Default, null, null, null);
        PopupWindowUI.instance.PopupOrQueue(popupInfo);
        Debug.Log("IAP Purchase Failed: " + _message);
    }

    /// <summary>
    /// Asks for confirmation in a YesNo popup, passing the localised generic word for the current
    /// list as the single format argument. Only the confirm callback starts the rewarded video; its
    /// completion runs AdComplete.
    /// </summary>
    public void ShowWatchAd()
    {

        string itemName = currentStoreState == StoreState.Characters ? LocManager.instance.Get(LocIDs.Generic_Character) : LocManager.instance.Get(LocIDs.Generic_Torch);
        string[] args = new string[] { itemName };


        LocIDs messageID = currentStoreState == StoreState.Characters ? LocIDs.Watch_Ad_Character : LocIDs.Watch_Ad_Torch;


        var popupInfo = new PopupMessageBase.PopupInfo(messageID, null, LocIDs.Watch_Ad_Item, LocIDs.Confirm_Yes, PopupWindowContainer.PopupIDs.YesNo, args, () =>
        {
            AdManager.ShowVideoAd(AdComplete, AdFailed, UserCancelled);
        }, null);
        PopupWindowUI.instance.PopupOrQueue(popupInfo);
    }

    /// <summary>
    /// Only a completed ad counts toward an unlock; AdFailed and UserCancelled just log.
    /// </summary>
    private void AdComplete()
    {
        UpdateCharacterAdProgress();
        Debug.Log("Ad Complete");
    }

    private void AdFailed()
    {
        Debug.Log("Ad Failed");
    }

    private void UserCancelled()
    {
        Debug.Log("User Cancelled");
    }

    /// <summary>
    /// Counts one watched ad for the current character or torch, whichever list is showing.
    /// Reaching cost unlocks and equips it and clamps the stored count to cost. For example, cost 3
    /// with 2 watched gives 3, which unlocks.
    /// </summary>
    private void UpdateCharacterAdProgress()
    {
        bool isCharStore = currentStoreState == StoreState.Characters;
        string storeID = isCharStore ? currentCharacter.store_id : currentTorch.store_id;
        int cost = isCharStore ? currentCharacter.cost : currentTorch.cost;
        int adsCurrent = SaveData.GetItemAdsWatched(storeID);
        adsCurrent++;

        if (adsCurrent >= cost)
        {
            // SelectCharacter equips the item at the snapper's current index, while the unlock
            // used currentCharacter or currentTorch. The two are the same item only while
            // UpdateStoreUI last ran for the current index.
            if (isCharStore) UnlockCharacter(currentCharacter); else UnlockTorch(currentTorch);
            SelectCharacter();
            SaveData.SetItemAdsWatched(storeID, cost);
        }
        else
        {
            SaveData.SetItemAdsWatched(storeID, adsCurrent);
        }

        // Reads the count back from SaveData, so the label shows the stored value, clamped to cost
        // after an unlock.
        adsCurrentText.text = SaveData.GetItemAdsWatched(storeID).ToString();
        adsTargetText.text = cost.ToString();
    }

    /// <summary>
    /// Takes the integer value of a StoreState. Pressing the tab of the list already showing
    /// returns at once without rebuilding. Otherwise the old items are destroyed, the other kind is
    /// spawned, both tab animators are flipped, and the list scrolls after the frame ends to that
    /// list's equipped item. An integer naming neither list clears the store, spawns nothing and
    /// scrolls to 0.
    /// </summary>
    public void SwitchStoreState(int _index)
    {
        //Check if you're already on this page
        if ((int)currentStoreState == _index) return;

        currentStoreState = (StoreState)_index;

        ClearStore();

        int newIndex = 0;
        switch (currentStoreState)
        {
            case StoreState.Characters:
                SpawnAllCharacters();
                newIndex = SaveData.GetCurrentCharacterIndex();

                charactersButton.animator.SetBool("Selected", true);
                torchesButton.animator.SetBool("Selected", false);

                break;
            case StoreState.Torches:
                SpawnAllTorches();
                newIndex = SaveData.GetCurrentTorchIndex();

                torchesButton.animator.SetBool("Selected", true);
                charactersButton.animator.SetBool("Selected", false);

                break;
        }

        StartCoroutine(StartScroll(newIndex));
    }

    private void ClearStore()
    {
        // DestroyImmediate removes the items within this frame, before the new list is spawned and
        // RefreshItemList reads the parent. Destroy would leave them under the parent until the
        // frame ends.
        for (int i = activeObjects.Count - 1; i > -1; i--)
        {
            DestroyImmediate(activeObjects[i]);
        }
        activeObjects.Clear();
    }

    /// <summary>
    /// Deferred variant of ClearStore: the objects stay until the end of the frame, while the list
    /// is emptied at once.
    /// </summary>
    private void ClearOnDisable()
    {
        for (int i = activeObjects.Count - 1; i > -1; i--)
        {
            Destroy(activeObjects[i]);
        }
        activeObjects.Clear();
    }


    /// <summary>
    /// Torch counterpart of SpawnAllCharacters. It uses the torchData count and
    /// TorchStoreItem.InitTorch, so scroll position i maps to DataManager.torchStrings[i].
    /// </summary>
    private void SpawnAllTorches()
    {
        currentStoreState = StoreState.Torches;

        int torchLength = DataManager.torchData.Count;

        for (int i = 0; i < torchLength; i++)
        {
            GameObject torchItem = Instantiate(DesignManager.Instance.torchItemPrefab);
            torchItem.transform.SetParent(charactersParent, false);
            torchItem.GetComponent<TorchStoreItem>().InitTorch(i);

            torchItem.transform.SetAsLastSibling();

            activeObjects.Add(torchItem);
        }
        scrollSnap.RefreshItemList();
        scrollSnap.GetComponent<ScrollShrink>().Initialize();
    }

    /// <summary>
    /// Waits for the end of the frame, so the newly spawned items are in the layout before the
    /// details are drawn for _index and the snapper is moved there.
    /// </summary>
    private IEnumerator StartScroll(int _index)
    {
        yield return new WaitForEndOfFrame();
        UpdateStoreUI(_index);
        scrollSnap.SetToTargetPos(_index);
    }
}
