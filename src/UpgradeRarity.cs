/// <summary>
/// Ordered from most to least frequent.
/// </summary>
public enum UpgradeRarity
{
    Common,
    Rare,
    VeryRare

}
