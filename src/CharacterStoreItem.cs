using UnityEngine;

/// <summary>
/// One character in the store's scroller: shows that character's art.
/// </summary>
public class CharacterStoreItem : MonoBehaviour
{
    [Header("Transform Hookups")]
    [SerializeField] private Transform artParent;

    public void InitCharacter(int _index)
    {
        CharacterLoaderScriptable character = DataManager.characterData[DataManager.characterStrings[_index]];
        Instantiate(character.artObj.gameObject, artParent, false);
    }
}
