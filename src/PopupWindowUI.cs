using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows popups one at a time: a popup asked for while another is showing waits until that one is closed.
/// </summary>
public class PopupWindowUI : MonoBehaviour
{
    public static PopupWindowUI instance = null;

    [SerializeField] private PopupWindowContainer container;

    private Queue<PopupMessageBase.PopupInfo> queue = new Queue<PopupMessageBase.PopupInfo>();
    private bool showing;

    private void Awake()
    {
        if (instance == null) instance = this;
    }

    public void PopupOrQueue(PopupMessageBase.PopupInfo _info)
    {
        queue.Enqueue(_info);
        if (!showing) ShowNext();
    }

    private void ShowNext()
    {
        showing = queue.Count > 0;
        if (showing)
        {
            PopupMessageBase.PopupInfo info = queue.Dequeue();
            container.GetWindow(info.id).Show(info, ShowNext);
        }
    }
}
