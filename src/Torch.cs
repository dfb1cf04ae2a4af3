/*
 * Applies a torch asset's colour and optional override materials to a beam mesh and a glow sprite.
 */
using UnityEngine;

public class Torch : MonoBehaviour 
{
    [Header("Torch Beam Mesh")]
    public MeshRenderer torchBeam;

    public SpriteRenderer torchGlow;

    public void AssignTorch()
    {
        
    }

    public void SetTorchBeamColour(TorchLoadScriptable _data)
    {
        //Beam Colours

        if (_data.beamOverrideMat != null)
        {
            // With an override, every material slot is replaced by it and tinted, then the array
            // is reassigned so the renderer picks up the change.
            Material[] meshMats = torchBeam.materials;
            for (int x = 0, xN = torchBeam.materials.Length; x < xN; x ++)
            {
                meshMats[x] = _data.beamOverrideMat;
                meshMats[x].SetColor("_Tint", _data.torchColour);
            }
            torchBeam.materials = meshMats;
        }

        else
        {
            // Without an override, every existing beam material is tinted, not only the first.
            for (int x = 0, xN = torchBeam.materials.Length; x < xN; x ++)
            {
                torchBeam.materials[x].SetColor("_Tint", _data.torchColour); //Set colour on beam
            }
        }
        
        //Glow Colours
        if (_data.glowOverrideMat)
        {
            torchGlow.color = _data.torchColour;
            torchGlow.material = _data.glowOverrideMat;
        }

        else
        {
            torchGlow.color = _data.torchColour;
        }
    }
}
