using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One torch in the store's scroller: shows the torch's colour.
/// </summary>
public class TorchStoreItem : MonoBehaviour
{
    [Header("UI Hookup")]
    [SerializeField] private Image torchImage;

    public void InitTorch(int _index)
    {
        torchImage.color = DataManager.torchData[DataManager.torchStrings[_index]].torchColour;
    }
}
