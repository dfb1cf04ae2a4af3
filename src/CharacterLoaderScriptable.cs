/*
 * Asset describing one character: its name, rarity, store data and CharacterArt prefab, plus a
 * small serializable stats holder.
 */
using UnityEngine;

[System.Serializable]
public class CharStats
{
    public float moveSpeedBonus;
}

public class CharacterLoaderScriptable : ScriptableObject
{
    [Header("Character Info")]
    public string characterName;
    public CharacterRarity characterRarity = default;

    [Header("Store Data")]
    public PurchaseType purchaseType = default;
    public int cost;
	public string store_id;

    [Header("Character Prefab")]
    public CharacterArt artObj = default;

    /// <summary>
    /// This field is not serialized, so it is not saved in the asset and starts at its default on
    /// each load.
    /// </summary>
    [System.NonSerialized]
    public CharacterLockState lockState = default;
}
