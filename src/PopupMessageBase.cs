/*
 * Show stores a PopupInfo and the caller's onClosed callback, fills the three texts through
 * LocManager, formatting the title and message with their arguments, and activates the window.
 * Confirm or Cancel hides it, runs the chosen action if there is one, then calls onClosed.
 * PopupWindowUI passes its step that shows the next queued popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A popup window: shows a title, a message and the confirm text. Its confirm button (and, on a Yes/No window,
/// its cancel button) runs the popup's action and closes it.
/// </summary>
public class PopupMessageBase : MonoBehaviour
{
    /// <summary>
    /// Everything one popup needs; id picks which PopupWindowContainer window shows it.
    /// </summary>
    public class PopupInfo
    {
        public LocIDs title;
        public string[] titleArgs;
        public LocIDs message;
        public LocIDs confirm;
        public PopupWindowContainer.PopupIDs id;
        public string[] messageArgs;
        public Action onConfirm;
        public Action onCancel;

        public PopupInfo(LocIDs _title, string[] _titleArgs, LocIDs _message, LocIDs _confirm, PopupWindowContainer.PopupIDs _id,
            string[] _messageArgs = null, Action _onConfirm = null, Action _onCancel = null)
        {
            title = _title;
            titleArgs = _titleArgs;
            message = _message;
            confirm = _confirm;
            id = _id;
            messageArgs = _messageArgs;
            onConfirm = _onConfirm;
            onCancel = _onCancel;
        }
    }

    [Header("UI Hookup")]
    [SerializeField] private Text titleText;
    [SerializeField] private Text messageText;
    [SerializeField] private Text confirmText;

    private PopupInfo info;
    /// <summary>
    /// Confirm and Cancel read info and onClosed, so both rely on Show having run first.
    /// </summary>
    private Action onClosed;

    public void Show(PopupInfo _info, Action _onClosed)
    {
        info = _info;
        onClosed = _onClosed;
        titleText.text = Format(info.title, info.titleArgs);
        messageText.text = Format(info.message, info.messageArgs);
        confirmText.text = LocManager.instance.Get(info.confirm);
        gameObject.SetActive(true);
    }

    public void Confirm()
    {
        Close(info.onConfirm);
    }

    public void Cancel()
    {
        Close(info.onCancel);
    }

    private void Close(Action _action)
    {
        // The window hides before the action and onClosed run, so a next popup that uses this same
        // window can reactivate it in Show.
        gameObject.SetActive(false);
        if (_action != null) _action();
        onClosed();
    }

    private static string Format(LocIDs _id, string[] _args)
    {
        string text = LocManager.instance.Get(_id);
        // With arguments, placeholders are filled in order: "Unlock at {0}m" with ["500"] gives
        // "Unlock at 500m". With null arguments the text is returned unchanged, braces included.
        return _args == null ? text : string.Format(text, _args);
    }
}
