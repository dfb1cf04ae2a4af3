/*
 * Asset holding an ordered list of torch assets that can be reordered in the inspector.
 */
using UnityEngine;
using Malee;

[System.Serializable]
public class TorchList : ReorderableArray<TorchLoadScriptable> { }

public class TorchLoadOrderScriptable : ScriptableObject
{
    [Reorderable]
    public TorchList torchList;
}
