using UnityEngine;
using UnityEngine.UI;
using System;

public class TextInputFilter : MonoBehaviour
{
    [SerializeField]
    private InputField inputText;

    [SerializeField]
    private string[] profanitiesToFilter;

    [SerializeField]
    private int characterLimit = 16;

    void Awake()
    {
        // Lowercased once here so the check against lowercased text ignores case; every entry must
        // be non-null.
        for (int i = 0; i < profanitiesToFilter.Length; i++)
            profanitiesToFilter[i] = profanitiesToFilter[i].ToLower();
    }

    /// <summary>
    /// Filters the text now.
    /// </summary>
    public void FilterTextNow()
    {
        // Trimmed first so only the kept characters are checked; with a limit of 16, a
        // 20-character name keeps its first 16.
        if (inputText.text.Length > characterLimit)
            inputText.text = inputText.text.Substring(0, characterLimit);

        for (int i = 0; i < profanitiesToFilter.Length; i++)
        {
            if (inputText.text.ToLower().Contains(profanitiesToFilter[i]))
            {
                // Could not find a clever "clear but maintain word fragments" algorithm
                // So call it off, punish the player who cant read, perfectly acceptable solution :)
                inputText.text = string.Empty;
                // The field is already empty, so no other word needs checking.
                break;
            }
        }
    }
}
