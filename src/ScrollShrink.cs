using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits beside a HorizontalScrollSnap: the centred item shows at full size, the others smaller.
/// </summary>
public class ScrollShrink : MonoBehaviour
{
    [Header("Item Scales")]
    [SerializeField] private float centreScale = 1f;
    [SerializeField] private float sideScale = 0.7f;

    [SerializeField] private Transform content;

    private HorizontalScrollSnap scrollSnap;
    private List<Transform> items = new List<Transform>();

    public void Initialize()
    {
        scrollSnap = GetComponent<HorizontalScrollSnap>();
        items.Clear();
        for (int i = 0; i < content.childCount; i++)
            items.Add(content.GetChild(i));
    }

    private void Update()
    {
        for (int i = 0; i < items.Count; i++)
        {
            // Items destroyed since the last Initialize are skipped.
            if (!items[i]) continue;
            float scale = i == scrollSnap.GetCurrentIndex() ? centreScale : sideScale;
            items[i].localScale = new Vector3(scale, scale, scale);
        }
    }
}
