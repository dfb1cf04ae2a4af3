using System;
using UnityEngine;

/// <summary>
/// Horizontal scroller that snaps to one item at a time. The items are the children of its content; a swipe
/// (NextItem / PreviousItem) moves one item and raises OnValueChange, SetToTargetPos jumps without it.
/// </summary>
public class HorizontalScrollSnap : MonoBehaviour
{
    public event Action<int> OnValueChange;

    [Header("Items Parent")]
    [SerializeField] private Transform content;

    private int itemCount;
    private int currentIndex;

    public void RefreshItemList()
    {
        itemCount = content.childCount;
        currentIndex = Math.Clamp(currentIndex, 0, Math.Max(itemCount - 1, 0));
    }

    public int GetCurrentIndex()
    {
        return currentIndex;
    }

    public void SetToTargetPos(int _index)
    {
        currentIndex = _index;
    }

    public void NextItem()
    {
        MoveTo(currentIndex + 1);
    }

    public void PreviousItem()
    {
        MoveTo(currentIndex - 1);
    }

    private void MoveTo(int _index)
    {
        if (_index < 0 || _index >= itemCount) return;
        currentIndex = _index;
        if (OnValueChange != null) OnValueChange(currentIndex);
    }
}
