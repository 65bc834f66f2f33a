/*
 * Displays one upgrade's sprite, name, description and price on a shop button and forwards its
 * clicks to the scene's ShopManager. ShopManager calls Setup right after instantiating the button,
 * and any unassigned UI field is skipped.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI; // <- Needed to use Image

public class UpgradeOptionButton : MonoBehaviour
{
    public UpgradeOption upgradeData;

    public Image upgradeImage;

    public TextMeshProUGUI titleText;
    public TextMeshProUGUI descriptionText;
    public TextMeshProUGUI priceText;

    private ShopManager shopManager;

    void Start()
    {
        shopManager = FindObjectOfType<ShopManager>();
    }

    public void Setup(UpgradeOption data)
    {
        upgradeData = data;

        if (upgradeImage != null)
        {
            upgradeImage.sprite = upgradeData.upgradeSprite;
        }

        if (titleText != null)
        {
            titleText.text = upgradeData.upgradeName;
        }

        if (descriptionText != null)
        {
            descriptionText.text = upgradeData.upgradeDescription;
        }

        if (priceText != null)
        {
            priceText.text = "$" + upgradeData.price;
        }
    }

    public void OnClicked()
    {
        // A click does nothing if Start has not yet found the ShopManager or if Setup has not run.
        if (shopManager != null && upgradeData != null)
        {
            shopManager.ApplyUpgrade(upgradeData, this);
        }
    }
}
