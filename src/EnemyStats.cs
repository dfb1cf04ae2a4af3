/*
 * Serializable set of enemy tuning values with defaults, grouped under inspector headers: time to
 * die, burn time, speed, rotation, sight distance and score.
 */
using System;
using UnityEngine;

[Serializable]
public class EnemyStats 
{
	[Header("Enemy Time to Die")]
	public float timeToDeath = 1f;
    
	[Header("Enemy Burn Time")]
	public float burningTime = 0.2f;
    
	[Header("Enemy Speed")]
	public float movementSpeed = 2f;
    
	[Header("Enemy Rotation")]
	public float rotationSpeed = 1f;
    
	[Header("Sight Distance")]
	public float sightDistance = 15f;
    
	[Header("Score for Killing")]
	public float scoreToGive = 100f;
}
