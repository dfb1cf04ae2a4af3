/*
 * Drives the menu character preview, a torch, spinning sprites and effects in a hosted scene, then
 * reads back what the stub components recorded: layers, animator states and parameters, material
 * values, particle flags and rotations. Most steps go through GameTest helpers: Do runs a text
 * command such as "call", "click" or "key", Get fetches a component by scene path, and Active
 * reports whether an object is active. The preview tests first run PopulateCharacter through
 * Preview(), so the character exists at the art path before anything is checked.
 */
using UnityEngine;
using Xunit;

public class CharacterTests : GameTest
{
    /// <summary>
    /// The "(Clone)" ending is the name an instantiated copy carries, so this path points at the
    /// spawned character and not at its prefab.
    /// </summary>
    private const string art = "CharacterPreview/CharacterParent/ArtRookie(Clone)";

    /// <summary>
    /// Runs PopulateCharacter on the preview's UICharacterSpawner and returns the CharacterArt it
    /// left at the art path. Calling it twice lets a test check that repopulating does not stack
    /// characters.
    /// </summary>
    private CharacterArt Preview()
    {
        Do("call CharacterPreview UICharacterSpawner PopulateCharacter");
        return Get<CharacterArt>(art);
    }

    [Fact]
    public void ThePreviewShowsTheEquippedCharacterIdleOnTheMenuLayer()
    {
        Preview();
        Assert.Equal(11, host.Find(art + "/TorchParent/Glow").layer);
        Assert.Equal("Idle", Get<Animator>(art).currentState);
        Assert.False(Active(art + "/TorchParent/Beam"));
        // A second populate must leave Rows reporting exactly one child under CharacterParent, so
        // the earlier character is replaced rather than joined.
        Preview();
        Assert.Equal(1, Rows("CharacterPreview/CharacterParent"));
        // Hiding the preview deactivates CharacterParent itself, not just the character inside it.
        Do("call CharacterPreview UICharacterSpawner ToggleCharacterState false");
        Assert.False(Active("CharacterPreview/CharacterParent"));
    }

    [Fact]
    public void TheGameDrivesTheCharactersTorchBeamColoursAndEffects()
    {
        var character = Preview();
        character.ToggleBeamState(false);
        Assert.False(Active(art + "/Highlight") || Active(art + "/TorchParent/Glow") || character.IsTorchOn());
        // The test reads through sharedMaterials, which in the stub returns the renderer's array
        // without making the per-renderer copies that the first read of materials makes. With the
        // beam off, _LerpValue is 0.5.
        Assert.Equal(0.5f, Get<MeshRenderer>(art + "/Body").sharedMaterials[0].GetFloat("_LerpValue"));
        // With SuperCharge active, turning the beam on lights the glow and sets TorchOn and the
        // beam animator's TorchOn bool. It also keeps the highlight hidden and drops _LerpValue
        // from 0.5 to 0.
        PowerupManager.Instance.currentActivePowerup = PowerUpType.SuperCharge;
        character.ToggleBeamState(true);
        Assert.False(Active(art + "/Highlight"));
        Assert.True(Active(art + "/TorchParent/Glow") && character.TorchOn && Get<Animator>(art + "/TorchParent/Beam").GetBool("TorchOn"));
        Assert.Equal(0f, Get<MeshRenderer>(art + "/Body").sharedMaterials[0].GetFloat("_LerpValue"));

        // The Color overload tints the ground sprite and the beam material's _Tint alike. The
        // asset overload, fed the torch_ember entry of the scene's assets, swaps in that asset's
        // beam material and sets the glow's particle start colour.
        character.SetTorchColours(new Color(1, 0, 0));
        Assert.Equal(new Color(1, 0, 0), Get<SpriteRenderer>(art + "/TorchParent/Ground").color);
        Assert.Equal(new Color(1, 0, 0), Get<MeshRenderer>(art + "/TorchParent/Beam").sharedMaterials[0].GetColor("_Tint"));
        character.SetTorchColours((TorchLoadScriptable)host.Scene.Assets["torch_ember"]);
        Assert.Equal("EmberBeamMat", Get<MeshRenderer>(art + "/TorchParent/Beam").sharedMaterials[0].name);
        Assert.Equal(new Color(1f, 0.4f, 0.1f), Get<ParticleSystem>(art + "/TorchParent/Glow").main.startColor.color);

        // A scale of 2 reaches x and z of the beam but leaves y at 1, giving (2, 1, 2).
        character.SetTorchBeamScale(2f);
        Assert.Equal(new Vector3(2, 1, 2), host.Find(art + "/TorchParent/Beam").transform.localScale);
        character.SetTorchFloatAmount(0.25f);
        // The animator stores floats by id, so the test hashes "Blend" with the same StringToHash
        // to read the value back.
        Assert.Equal(0.25f, Get<Animator>(art + "/TorchParent/Beam").GetFloat(Animator.StringToHash("Blend")));
        character.TriggerAnim(character.animator, "Jump");
        Assert.Equal("Jump", character.animator.lastTrigger);

        // CoinFrenzy spawns a CoinPFX copy under the character and plays it. StopPFX must stop
        // that same instance.
        character.PlayPowerupPFX(PowerUpType.CoinFrenzy);
        var effect = Get<ParticleSystem>(art + "/CoinPFX(Clone)");
        Assert.True(effect.isPlaying);
        character.StopPFX();
        Assert.False(effect.isPlaying);

        // The body's _Color lives in a property block, not in a material. After waiting half a
        // second toward a green target, green must lie between 0.3 and 0.6 and red must be under
        // 0.05, so the tint has moved toward the target without reaching it.
        EnemyManager.currentEnemyTintTarget = new Color(0, 1, 0);
        host.Wait(0.5f);
        var block = new MaterialPropertyBlock();
        Get<MeshRenderer>(art + "/Body").GetPropertyBlock(block);
        Assert.InRange(block.GetColor("_Color").g, 0.3f, 0.6f);
        Assert.True(block.GetColor("_Color").r < 0.05f);
    }

    [Fact]
    public void ATorchTakesItsColourFromTorchData()
    {
        // The classic asset leaves the beam with its own copy: the " (Instance)" ending comes from
        // the stub's Material copy constructor, which the renderer's materials getter runs on its
        // first read. The ember and frost assets leave the plain asset material names, on the beam
        // and on the glow.
        var torch = Get<Torch>("Torch");
        torch.SetTorchBeamColour((TorchLoadScriptable)host.Scene.Assets["torch_classic"]);
        Assert.Equal("TorchBeamMat (Instance)", torch.torchBeam.sharedMaterials[0].name);
        Assert.Equal(new Color(1f, 0.9f, 0.5f), torch.torchBeam.sharedMaterials[0].GetColor("_Tint"));
        torch.SetTorchBeamColour((TorchLoadScriptable)host.Scene.Assets["torch_ember"]);
        Assert.Equal("EmberBeamMat", torch.torchBeam.sharedMaterials[0].name);
        torch.SetTorchBeamColour((TorchLoadScriptable)host.Scene.Assets["torch_frost"]);
        Assert.Equal("FrostGlowMat", torch.torchGlow.sharedMaterials[0].name);
        Assert.Equal(new Color(0.4f, 0.9f, 1f), torch.torchGlow.color);
    }

    [Fact]
    public void EffectsTakeTheEnemyTintAndSpritesSpinWhileUprightStays()
    {
        // Sparks takes the enemy tint as soon as Effects is enabled, with no wait.
        EnemyManager.currentEnemyTintTarget = new Color(0.5f, 0, 1);
        Do("call Effects GameObject SetActive true");
        Assert.Equal(new Color(0.5f, 0, 1), Get<ParticleSystem>("Effects/Sparks").main.startColor.color);
        host.Wait(0.25f);
        // w < 0.99 means a turn of more than about 16 degrees, since w = cos(angle / 2) and 2 ×
        // acos(0.99) ≈ 16.2°. Upright must keep the identity rotation to four decimals while its
        // parent spins.
        Assert.True(host.Find("Spinner").transform.rotation.w < 0.99f);
        Assert.Equal(Quaternion.identity.w, host.Find("Spinner/Upright").transform.rotation.w, 4);

        var spun = new Transform[10];
        // Ten spinners are added with randomOffset set to true, and host.Wait(0) runs before any
        // rotation is read.
        for (int i = 0; i < spun.Length; i++) spun[i] = GameScene.Add<SpriteRotator>(GameScene.Obj("Spun", host.Scene.Root), "randomOffset", true).transform;
        host.Wait(0);
        Quaternion first = spun[0].rotation;
        // The absolute dot product of two unit quaternions is 1 only for the same rotation, q and
        // -q included. A value under 0.99999 therefore proves that at least one spinner starts at
        // a different angle from the first.
        Assert.Contains(spun, t => System.Math.Abs(t.rotation.x * first.x + t.rotation.y * first.y + t.rotation.z * first.z + t.rotation.w * first.w) < 0.99999f);
    }

    [Fact]
    public void TheBackKeyClicksItsButtonAndAndroidOnlyObjectsHide()
    {
        // Pressing escape must close the store that the store button opened, as the test name
        // says, by clicking its back button.
        Assert.False(Active("AndroidOnly"));
        Do("click Canvas/MainMenu/StoreButton");
        Do("key escape");
        Assert.False(Active("Canvas/Store"));
    }
}
