using UnityEngine;

/// <summary>
/// Spawns the environment kit from its prefab when it starts; currentKit stays null until then.
/// </summary>
public class EnvKitSpawner : MonoBehaviour
{
    public static EnvKitSpawner Instance = null;

    [Header("Kit Prefab")]
    [SerializeField] private GameObject kitPrefab;

    public GameObject currentKit;

    private void Awake()
    {
        if (Instance == null) Instance = this;
    }

    private void Start()
    {
        currentKit = Instantiate(kitPrefab, transform);
    }
}
