/// <summary>
/// A character's unlock state, as SaveData reads it from the save.
/// </summary>
public enum CharacterStoreState
{
    Locked,
    Unlocked
}
