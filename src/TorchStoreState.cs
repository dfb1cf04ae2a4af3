/// <summary>
/// A torch's unlock state, as SaveData.IsTorchUnlocked reads it from the save.
/// </summary>
public enum TorchStoreState
{
    Locked,
    Unlocked
}
