/*
 * Shows the currently selected character's art under a parent transform, with one static Instance
 * for access; each PopulateCharacter call replaces the previous art, makes the parent visible,
 * plays Idle and hides the torch.
 */
using UnityEngine.UI;
using UnityEngine;
using Random = UnityEngine.Random;

public class UICharacterSpawner : MonoBehaviour
{
    public static UICharacterSpawner Instance = null;
    [Header("Transform Hookups")]
    [SerializeField] private Transform characterParent;

    public GameObject currentCharacter;

    private void Awake()
    {
        if (Instance == null) Instance = this;
    }

    public void PopulateCharacter()
    {
        // Destroying the old art first keeps each call from leaving a second copy under the
        // parent.
        if (currentCharacter) Destroy(currentCharacter);
        GameObject newArt = Instantiate(DataManager.characterData[SaveData.GetCurrentCharacterString()].artObj.gameObject, characterParent, false);
        newArt.ChangeLayersRecursively(11);
        ToggleCharacterState(true);

        //turn on idle anim
        CharacterArt artScript = newArt.GetComponent<CharacterArt>();
        artScript.PlayAnim(artScript.animator, "Idle");
        artScript.torchMesh.gameObject.SetActive(false);

        currentCharacter = newArt;
    }

    public void ToggleCharacterState(bool _newState)
    {
        // Hiding the parent keeps currentCharacter alive for reuse.
        characterParent.gameObject.SetActive(_newState);
    }
}
