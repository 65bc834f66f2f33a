/*
 * Plain data for one shop upgrade; ShopManager creates instances at runtime and matches them by
 * upgradeName.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UpgradeOption", menuName = "Upgrade Option")]
public class UpgradeOption : ScriptableObject
{
    public string upgradeName;
    public string upgradeDescription;
    public Sprite upgradeSprite;
    public int price;
    public UpgradeRarity rarity;
}
