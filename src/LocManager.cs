/*
 * Loads every "Name=Text" line once in Awake and returns its text by the LocIDs name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Localised texts, read from Resources/Localisation.txt: one "Name=Text" line per LocIDs name.
/// </summary>
public class LocManager : MonoBehaviour
{
    public static LocManager instance = null;

    private Dictionary<string, string> texts = new Dictionary<string, string>();

    private void Awake()
    {
        if (instance == null) instance = this;

        TextAsset file = Resources.Load<TextAsset>("Localisation");
        foreach (string line in file.text.Split('\n'))
        {
            int split = line.IndexOf('=');
            // Lines with no '=' or with it first are skipped. Text after the first '=' keeps any
            // later '=' signs and its leading spaces. A repeated name keeps its last line.
            if (split > 0) texts[line.Substring(0, split).Trim()] = line.Substring(split + 1).TrimEnd('\r');
        }
    }

    public string Get(LocIDs _id)
    {
        // A name missing from the file throws KeyNotFoundException.
        return texts[_id.ToString()];
    }
}
