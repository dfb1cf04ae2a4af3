using UnityEngine;

/// <summary>
/// Holds the popup windows, one per PopupIDs value, in that order.
/// </summary>
public class PopupWindowContainer : MonoBehaviour
{
    public enum PopupIDs
    {
        Default,
        YesNo
    }

    [Header("Windows, by PopupIDs")]
    [SerializeField] private PopupMessageBase[] windows;

    public PopupMessageBase GetWindow(PopupIDs _id)
    {
        return windows[(int)_id];
    }
}
