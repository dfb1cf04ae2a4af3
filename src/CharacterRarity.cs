public enum CharacterRarity
{
    Common,
    Rare,
    Legendary
}
