using UnityEngine;

/// <summary>
/// The owl companion: shown or hidden by the screens that need the space.
/// </summary>
public class OwlLogic : MonoBehaviour
{
    public static OwlLogic Instance = null;

    [Header("Owl Object")]
    [SerializeField] private GameObject owl;

    private void Awake()
    {
        if (Instance == null) Instance = this;
    }

    public void ToggleOwlState(bool _newState)
    {
        owl.SetActive(_newState);
    }
}
