/*
 * Keeps store progress in PlayerPrefs under fixed keys, and the unlock and ads-watched keys append
 * the store id to a prefix. The first id of each load order is unlocked whatever the prefs say and
 * is the default equipped id. Because of that, the string getters and unlock checks need
 * DataManager.Awake to have filled its id lists. The unlock setters also update the loaded asset,
 * so the lock state in memory matches the save without rereading it.
 */
using UnityEngine;

/// <summary>
/// The player's store progress, kept in PlayerPrefs: the equipped character and torch, what is unlocked, and ads
/// watched per item. The first item of each load order counts as unlocked and equipped by default.
/// </summary>
public static class SaveData
{
    private const string currentCharacterKey = "CurrentCharacter";
    private const string currentCharacterIndexKey = "CurrentCharacterIndex";
    private const string currentTorchKey = "CurrentTorch";
    private const string currentTorchIndexKey = "CurrentTorchIndex";
    /// <summary>
    /// Characters and torches share this prefix, so a character and a torch with the same id share
    /// one flag. For example, id "x" is stored under "Unlocked_x".
    /// </summary>
    private const string unlockedKey = "Unlocked_";
    private const string adsWatchedKey = "AdsWatched_";
    private const string firstCharacterUnlockedKey = "FirstCharacterUnlocked";

    public static string GetCurrentCharacterString()
    {
        // When nothing is saved, this gives the first character in load order, and it throws if
        // that list is empty.
        return PlayerPrefs.GetString(currentCharacterKey, DataManager.characterStrings[0]);
    }

    public static void SetCurrentCharacterString(string _id)
    {
        PlayerPrefs.SetString(currentCharacterKey, _id);
    }

    public static int GetCurrentCharacterIndex()
    {
        // Defaults to 0, the first slot, like the string default above. The index and id are saved
        // separately, and nothing here keeps them in step.
        return PlayerPrefs.GetInt(currentCharacterIndexKey, 0);
    }

    public static void SetCurrentCharacterIndex(int _index)
    {
        PlayerPrefs.SetInt(currentCharacterIndexKey, _index);
    }

    public static string GetCurrentTorchString()
    {
        return PlayerPrefs.GetString(currentTorchKey, DataManager.torchStrings[0]);
    }

    public static void SetCurrentTorchString(string _id)
    {
        PlayerPrefs.SetString(currentTorchKey, _id);
    }

    public static int GetCurrentTorchIndex()
    {
        return PlayerPrefs.GetInt(currentTorchIndexKey, 0);
    }

    public static void SetCurrentTorchIndex(int _index)
    {
        PlayerPrefs.SetInt(currentTorchIndexKey, _index);
    }

    public static CharacterStoreState IsCharacterUnlocked(string _id)
    {
        // The first character counts as unlocked even if its key was never written. Any other
        // needs the saved value 1.
        bool unlocked = _id == DataManager.characterStrings[0] || PlayerPrefs.GetInt(unlockedKey + _id, 0) == 1;
        return unlocked ? CharacterStoreState.Unlocked : CharacterStoreState.Locked;
    }

    public static TorchStoreState IsTorchUnlocked(string _id)
    {
        bool unlocked = _id == DataManager.torchStrings[0] || PlayerPrefs.GetInt(unlockedKey + _id, 0) == 1;
        return unlocked ? TorchStoreState.Unlocked : TorchStoreState.Locked;
    }

    public static void UnlockCharacter(string _id)
    {
        PlayerPrefs.SetInt(unlockedKey + _id, 1);
        // Also updates the loaded asset, which DataManager syncs from the save only in Awake. An
        // id missing from characterData throws after the pref is already written.
        DataManager.characterData[_id].lockState = CharacterLockState.Unlocked;
    }

    public static void UnlockTorch(string _id)
    {
        PlayerPrefs.SetInt(unlockedKey + _id, 1);
        DataManager.torchData[_id].lockState = CharacterLockState.Unlocked;
    }

    public static bool IsFirstCharacterUnlocked()
    {
        // Reads only its own flag, which none of the unlock methods here set.
        return PlayerPrefs.GetInt(firstCharacterUnlockedKey, 0) == 1;
    }

    public static void SetFirstCharacterUnlocked()
    {
        PlayerPrefs.SetInt(firstCharacterUnlockedKey, 1);
    }

    public static int GetItemAdsWatched(string _id)
    {
        // A count per store id that is 0 until set. The setter stores the new total, not an
        // increment.
        return PlayerPrefs.GetInt(adsWatchedKey + _id, 0);
    }

    public static void SetItemAdsWatched(string _id, int _amount)
    {
        PlayerPrefs.SetInt(adsWatchedKey + _id, _amount);
    }
}
