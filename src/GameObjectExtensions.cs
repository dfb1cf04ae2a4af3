using UnityEngine;

public static class GameObjectExtensions
{
    /// <summary>
    /// Puts the object and everything below it on the layer.
    /// </summary>
    public static void ChangeLayersRecursively(this GameObject _gameObject, int _layer)
    {
        _gameObject.layer = _layer;
        for (int i = 0; i < _gameObject.transform.childCount; i++)
            _gameObject.transform.GetChild(i).gameObject.ChangeLayersRecursively(_layer);
    }
}
