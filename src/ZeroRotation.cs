/*
 * Resets this object's world rotation to identity every frame, so it stays axis-aligned whatever
 * its parents do.
 */
using UnityEngine;

public class ZeroRotation : MonoBehaviour 
{
	void Update () 
	{
		transform.rotation = Quaternion.identity;
	}
}
