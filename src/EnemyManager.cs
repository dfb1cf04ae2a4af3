using UnityEngine;

/// <summary>
/// Holds the tint that the player and effects ease toward; white until the game sets another.
/// </summary>
public class EnemyManager : MonoBehaviour
{
    public static Color currentEnemyTintTarget = new Color(1f, 1f, 1f, 1f);
}
