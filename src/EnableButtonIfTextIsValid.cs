/*
 * Each frame, makes the button interactable only while the label has text, and sets an "Inactive"
 * animator flag when the button has an Animator.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnableButtonIfTextIsValid : MonoBehaviour {

    [SerializeField]
    private Text textLabel = null;
    [SerializeField]
    private Button button = null;

    private bool isActive;

    private void OnEnable()
    {
        // Assumed active on enable, so an empty label disables the button on the first Update.
        isActive = true;
    }

    private void Update()
    {
        var isValid = !string.IsNullOrEmpty(textLabel.text);
        if (isValid != isActive)
        {
            button.interactable = isValid;
            var animator = button.GetComponent<Animator>();
            if (animator != null)
                animator.SetBool("Inactive", !isValid);
            isActive = isValid;
        }
    }
}
