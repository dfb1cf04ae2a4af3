/// <summary>
/// The running power-up kept by PowerupManager; None means none is active.
/// </summary>
public enum PowerUpType
{
    None,
    CoinFrenzy,
    SuperCharge,
    SuperScore
}
