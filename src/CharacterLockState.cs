public enum CharacterLockState
{
    Locked,
    Unlocked
}
