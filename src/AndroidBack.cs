using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Assign this to any button that you want linked to the Android Back Button.  Note, if multiple buttons on a screen have this this script, there is no guarantee as to which one will activate when back is pressed.
/// </summary>
public class AndroidBack : MonoBehaviour
{
    private Button myButton;

    // Use this for initialization
    void Start()
    {
        myButton = GetComponent<Button>();
    }

    // Update is called once per frame
    void Update()
    {
        // Escape is what the Android back key reports; a missing Button means no click.
        if (Input.GetKeyDown(KeyCode.Escape) && myButton != null)
        {
            myButton.onClick.Invoke();
        }

    }
}
