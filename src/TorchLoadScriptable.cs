/*
 * Asset describing one torch: its name, rarity, store data, tint colour, and optional beam and
 * glow materials that replace the defaults when set.
 */
using UnityEngine;

public class TorchLoadScriptable : ScriptableObject
{
    [Header("Torch Info")]
    public string torchDisplayName;
    public CharacterRarity torchRarity = default;

    [Header("Store Data")]
    public PurchaseType purchaseType = default;
    public int cost;
	public string store_id;

    [Header("Torch Colour")]
    public Color torchColour;

    [Header("Torch Override Materials")]
    public Material beamOverrideMat;
    public Material glowOverrideMat;

    /// <summary>
    /// This field is not serialized, so it is not saved in the asset and starts at its default on
    /// each load.
    /// </summary>
    [System.NonSerialized]
    public CharacterLockState lockState = default;
}
