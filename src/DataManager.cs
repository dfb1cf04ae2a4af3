/*
 * Fills static lookup tables once per Awake from the character and torch load orders, then copies
 * each asset's saved unlock state onto it. Each store id gets its position in the load order as
 * its id number, goes into the ordered id list, and is mapped to its asset and cost. SaveData
 * reads characterStrings[0] and torchStrings[0], so the lock-state pass, and any other SaveData
 * call, needs the lists filled first.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the character and torch tables from the two load-order assets, in their order, and sets each asset's
/// lock state from the save.
/// </summary>
public class DataManager : MonoBehaviour
{
    public static Dictionary<string, CharacterLoaderScriptable> characterData = new Dictionary<string, CharacterLoaderScriptable>();
    public static Dictionary<string, TorchLoadScriptable> torchData = new Dictionary<string, TorchLoadScriptable>();
    /// <summary>
    /// Store ids in load-order position; characterIDs maps each id back to its index here.
    /// </summary>
    public static List<string> characterStrings = new List<string>();
    public static List<string> torchStrings = new List<string>();
    public static Dictionary<string, int> characterIDs = new Dictionary<string, int>();
    public static Dictionary<string, int> torchIDs = new Dictionary<string, int>();
    /// <summary>
    /// Store id to the distance that unlocks it (the asset's cost), for characters and torches alike.
    /// </summary>
    public static Dictionary<string, int> charMilestones = new Dictionary<string, int>();

    [Header("Load Orders")]
    [SerializeField] private CharacterLoadOrderScriptable characterLoadOrder;
    [SerializeField] private TorchLoadOrderScriptable torchLoadOrder;

    private void Awake()
    {
        // The tables are static and outlive this object, so clearing them keeps a second Awake
        // from throwing on ids already added.
        characterData.Clear(); torchData.Clear(); characterStrings.Clear(); torchStrings.Clear();
        characterIDs.Clear(); torchIDs.Clear(); charMilestones.Clear();

        foreach (CharacterLoaderScriptable character in characterLoadOrder.charList)
        {
            // The index is the list's count before the Add, so the first character gets 0 and the
            // second gets 1, matching its slot in characterStrings.
            characterIDs.Add(character.store_id, characterStrings.Count);
            characterStrings.Add(character.store_id);
            characterData.Add(character.store_id, character);
            charMilestones.Add(character.store_id, character.cost);
        }

        foreach (TorchLoadScriptable torch in torchLoadOrder.torchList)
        {
            torchIDs.Add(torch.store_id, torchStrings.Count);
            torchStrings.Add(torch.store_id);
            torchData.Add(torch.store_id, torch);
            // Torch ids share this table with character ids, so a torch with the same store id as
            // a character throws an ArgumentException here, as does any repeated id.
            charMilestones.Add(torch.store_id, torch.cost);
        }

        // Runs only after both tables are full, since SaveData treats the first id of each list as
        // unlocked.
        foreach (CharacterLoaderScriptable character in characterData.Values)
            character.lockState = SaveData.IsCharacterUnlocked(character.store_id) == CharacterStoreState.Unlocked ? CharacterLockState.Unlocked : CharacterLockState.Locked;
        foreach (TorchLoadScriptable torch in torchData.Values)
            torch.lockState = SaveData.IsTorchUnlocked(torch.store_id) == TorchStoreState.Unlocked ? CharacterLockState.Unlocked : CharacterLockState.Locked;
    }
}
