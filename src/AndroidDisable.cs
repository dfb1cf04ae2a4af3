using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Deactivates the object it is attached to when it starts.
/// </summary>

public class AndroidDisable : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // Hides the object as soon as its scene starts, whichever platform it runs on.
        gameObject.SetActive(false);
    }
}
