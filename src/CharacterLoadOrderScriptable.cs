/*
 * Asset holding an ordered list of character assets that can be reordered in the inspector.
 */
using UnityEngine;
using Malee;

[System.Serializable]
public class CharList : ReorderableArray<CharacterLoaderScriptable> { }

public class CharacterLoadOrderScriptable : ScriptableObject
{
    [Reorderable]
    public CharList charList;
}
