/*
 * Each time the object is enabled, sets the start colour of every listed particle system to the
 * enemy tint target at that moment.
 */
using UnityEngine;

public class PFXColourOverride : MonoBehaviour
{
	[SerializeField]
	[Header("PFX colours to change")]
	private ParticleSystem[] toChange;
		
	void OnEnable ()
	{
		SetColours();
	}
		
	private void SetColours()
	{
		for (int x = 0, xN = toChange.Length; x < xN; x ++)
		{
			ParticleSystem.MainModule startColour = toChange[x].main;
			startColour.startColor = EnemyManager.currentEnemyTintTarget;
		}
	}
}
