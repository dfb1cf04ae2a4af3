/*
 * Drives a character's visuals: torch beam, glow and highlight state, tint of the player meshes,
 * animator calls and powerup particle effects. Start caches the Blend parameter hash and one
 * property block per tint mesh, which Update then uses every frame to ease each mesh's _Color
 * toward the enemy tint target. ToggleBeamState switches the torch parts, the highlight and the
 * _LerpValue tint together. SetTorchColours applies either a plain colour or a torch asset's
 * colour and override materials. PlayPowerupPFX spawns one effect as a child and keeps it so
 * StopPFX can halt it.
 */
using UnityEngine;

public class CharacterArt : MonoBehaviour
{    
    [Header("Torch Attach Point")]
    [SerializeField]
    private Transform torchParent = default;
    [SerializeField]
    private Transform torchBeam = default;
    [SerializeField]
    private GameObject[] torchComponents = default;
    public GameObject characterHighlight = default;
    public GameObject characterShadow = default;

    [SerializeField]
    [Header("Player Tint Meshes")]
    private MeshRenderer[] tintMeshes = default;
    /// <summary>
    /// One block per entry in tintMeshes, matched by index; they are built in Start, so
    /// SetPlayerColour needs Start to have run first.
    /// </summary>
    private MaterialPropertyBlock[] propertyBlocks = default;

    [Header("Torch Tints")]
    public MeshRenderer torchMesh = default;
    public ParticleSystem torchGlow = default;
    public SpriteRenderer torchGround = default;

    //Animations etc
    [Header("Animator")]
    public Animator animator = default;
    public Animator torchBeamAnimator = default;

    [Header("Rotation Node")]
    public Transform rotationNode = default;

    private ParticleSystem currentPowerupPFX = default;

    private bool torchOn = false;
    /// <summary>
    /// Hash of the animator's Blend float, filled in Start; until then it is zero.
    /// </summary>
    private int torchBlendHash = default;

    public bool TorchOn
	{
        get {return torchOn;}
        set {torchOn = value;}
    }

    void Start()
    {
        torchBlendHash = Animator.StringToHash("Blend");

        propertyBlocks = new MaterialPropertyBlock[tintMeshes.Length];
        for (int x = 0; x < tintMeshes.Length; x ++)
        {
            propertyBlocks[x] = new MaterialPropertyBlock();
            // Reading the renderer's current block first keeps any values already on it and gives
            // the starting _Color that the lerp eases from.
            tintMeshes[x].GetPropertyBlock(propertyBlocks[x]);
        }
    }

    void Update () 
    {
        SetPlayerColour(Time.deltaTime);
    }

    #region Animations
    //General Animations
    public void TriggerAnim(Animator _animator, string _trigger)
    {
        _animator.SetTrigger(_trigger);
    }
    
    public void PlayAnim(Animator _animator, string _animToPlay)
    {
        // Plays on layer 0 at normalized time 0, so the state restarts from its first frame even
        // if it is already playing.
        _animator.Play(_animToPlay, 0, 0);
    }

    public void SetAnimBool(Animator _animator, string _boolName, bool _newState)
    {
        _animator.SetBool(_boolName, _newState);
    }

    //Torch Animations
    public void SetTorchFloatAmount(float _amount)
    {
        torchBeamAnimator.SetFloat(torchBlendHash, _amount);
    }

    public void SetTorchBeamScale(float _scale)
    {
        // Only X and Z change, so the beam keeps its length on Y; for example, scale 2 on (1, 3,
        // 1) gives (2, 3, 2).
        Vector3 newScale = torchBeam.localScale;
        newScale.x = _scale; 
        newScale.z = _scale;
        torchBeam.localScale = newScale;
    }
    #endregion

    #region Torch Stuff
    public void ToggleBeamState(bool _newState)
    {
        ToggleTorchComponents(_newState);

        // While a powerup is active, the highlight is left as it is.
        if (PowerupManager.Instance.currentActivePowerup == PowerUpType.None)
            characterHighlight.SetActive(_newState);

        // _LerpValue is 0 with the torch on and 0.5 with it off.
        if(_newState)
            SetTintAmount(0);
        else
            SetTintAmount(0.5f);
        
    }

    public void ToggleTorchComponents(bool _newState)
    {
        SetAnimBool(torchBeamAnimator, "TorchOn", _newState);
        
        torchOn = _newState;
        
        torchGlow.gameObject.SetActive(_newState);
    }

    public bool IsTorchOn()
    {
        return torchOn;
    }

    public void SetTorchColours(Color _colour)
    {
        // Returns before setting any colour if the torch mesh or its first material is missing or
        // destroyed.
        if(!(torchMesh && torchMesh.materials[0]))
			return;
        
        torchMesh.materials[0].SetColor("_Tint", _colour);
        ParticleSystem.MainModule mainPFX = torchGlow.main;
        mainPFX.startColor = _colour;

        torchGround.color = _colour;
    }

    public void SetTorchColours(TorchLoadScriptable _data)
    {
        //Beam Colours

        if (_data.beamOverrideMat != null)
        {
            // Every slot gets the same override material, tinted with the torch colour, and the
            // array is assigned back because the materials property hands out an array that must
            // be reassigned.
            Material[] meshMats = torchMesh.materials;
            for (int x = 0, xN = torchMesh.materials.Length; x < xN; x ++)
            {
                meshMats[x] = _data.beamOverrideMat;
                meshMats[x].SetColor("_Tint", _data.torchColour);
            }
            torchMesh.materials = meshMats;
        }

        else
        {
            // Without an override, only the first material is tinted.
            torchMesh.materials[0].SetColor("_Tint", _data.torchColour); //Set colour on beam
        }
        
        //Glow Colours
        if (_data.glowOverrideMat != null)
        {
            torchGround.material = _data.glowOverrideMat;
            torchGround.color = _data.torchColour;
        }

        else
        {
            torchGround.color = _data.torchColour;
        }
        
        // The particle glow takes the torch colour in both branches.
        ParticleSystem.MainModule mainPFX = torchGlow.main; //Set colour on front flash
        mainPFX.startColor = _data.torchColour;
    }
    #endregion

    public void SetTintAmount(float _tintAmount)
    {
        //Set colour on mesh
        for (int x = 0, xN = tintMeshes.Length; x < xN; x ++)
        {
            // Writes to the materials themselves, not to property blocks, so this value sits
            // beside the _Color that SetPlayerColour sets through blocks.
            Material[] mats = tintMeshes[x].materials;
            for (int y = 0; y < mats.Length; y++)
            {
                mats[y].SetFloat("_LerpValue", _tintAmount);
            }
        }
    }

    public void SetPlayerColour(float _deltaTime)
    {
        // No tint easing happens until an environment kit exists.
        if (EnvKitSpawner.Instance.currentKit == null)
            return;
        
        //Set colour on mesh
        for (int x = 0, xN = tintMeshes.Length; x < xN; x ++)
        {
            // Lerping by deltaTime moves a share of the remaining gap each frame; for example, at
            // deltaTime 0.02 the colour covers 2% of the distance to the target, so it eases in
            // without passing it.
            propertyBlocks[x].SetColor("_Color", Color.Lerp(propertyBlocks[x].GetColor("_Color"), EnemyManager.currentEnemyTintTarget, _deltaTime));
            tintMeshes[x].SetPropertyBlock(propertyBlocks[x]);
        }
    }

    public void PlayPowerupPFX(PowerUpType _type)
    {
        GameObject pfxToSpawn = null;

        switch(_type)
        {
            case (PowerUpType.CoinFrenzy):
            pfxToSpawn = Instantiate(DesignManager.Instance.characterCoinPFX);
            break;

            case (PowerUpType.SuperCharge):
            pfxToSpawn = Instantiate(DesignManager.Instance.characterPowerPFX);
            break;

            case (PowerUpType.SuperScore):
            pfxToSpawn = Instantiate(DesignManager.Instance.characterScorePFX);
            break;
        }

        // None spawns nothing and is skipped here.
        if (_type != PowerUpType.None)
        {
            // Parented without keeping its world position and moved to the local origin, so the
            // effect sits on and follows the character.
            pfxToSpawn.transform.SetParent(transform, false);
            pfxToSpawn.transform.localPosition = Vector3.zero;
            currentPowerupPFX = pfxToSpawn.GetComponent<ParticleSystem>();
            currentPowerupPFX.Play();
        }
    }

    public void StopPFX()
    {
        if (currentPowerupPFX == null)
            return;

        if (currentPowerupPFX.isPlaying)
            currentPowerupPFX.Stop();

        // The reference is dropped after stopping, so a second call returns at the null check.
        currentPowerupPFX = null;
    }
}
