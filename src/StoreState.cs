/// <summary>
/// Tells apart the store's two kinds of item, characters and torches.
/// </summary>
public enum StoreState
{
    Characters,
    Torches
}
