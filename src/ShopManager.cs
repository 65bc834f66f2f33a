/*
 * Builds a fixed list of four upgrades at runtime, shows up to three distinct ones picked at
 * random as buttons under upgradeParent, and applies whichever one the player buys. VirusSpawner
 * calls RefreshShop each time the shop opens. UpgradeOptionButton.OnClicked routes a click to
 * ApplyUpgrade, which charges the price, changes the matching cells or spawner, refreshes the HUD
 * and starts the next wave through VirusSpawner. Upgrades are told apart only by their name
 * strings.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;

public class ShopManager : MonoBehaviour
{
    [Header("Upgrade Options")]
    public List<UpgradeOption> allUpgrades = new List<UpgradeOption>();
    public GameObject upgradeButtonPrefab;
    public Transform upgradeParent;

    private VirusSpawner virusSpawner;
    private BloodSpawner bloodSpawner;
    private WhiteBloodSpawner whiteBloodSpawner;

    void Start()
    {
        virusSpawner = FindObjectOfType<VirusSpawner>();
        bloodSpawner = FindObjectOfType<BloodSpawner>();
        whiteBloodSpawner = FindObjectOfType<WhiteBloodSpawner>();

        PopulateUpgrades();
        DisplayRandomUpgrades();
    }

    private void PopulateUpgrades()
    {
        // Clearing first means any upgrades assigned in the Inspector are replaced by these four.
        allUpgrades.Clear();

        // Each sprite is loaded from Resources by name and is null if none is found.
        allUpgrades.Add(CreateUpgrade("Great Genetics", "White blood cells shoot faster", Resources.Load<Sprite>("great_genetics"), 10));
        allUpgrades.Add(CreateUpgrade("Vaccine (RARE)", "Double all blood cells", Resources.Load<Sprite>("vaccine"), 400));
        allUpgrades.Add(CreateUpgrade("Health Insurance", "Red cells spawn faster", Resources.Load<Sprite>("health_insurance"), 50));
        allUpgrades.Add(CreateUpgrade("Youth", "White cells spawn faster", Resources.Load<Sprite>("youth"), 15));
    }

    private UpgradeOption CreateUpgrade(string name, string description, Sprite sprite, int price)
    {
        UpgradeOption option = ScriptableObject.CreateInstance<UpgradeOption>();
        option.upgradeName = name;
        option.upgradeDescription = description;
        option.upgradeSprite = sprite;
        option.price = price;
        return option;
    }

    private void DisplayRandomUpgrades()
    {
        // Old buttons are destroyed before new ones are made, but Destroy takes effect at the end
        // of the frame.
        foreach (Transform child in upgradeParent)
        {
            Destroy(child.gameObject);
        }

        if (allUpgrades.Count == 0)
        {
            Debug.LogWarning("No upgrades available to display!");
            return;
        }

        List<UpgradeOption> picked = new List<UpgradeOption>();

        // Draws at random until enough distinct upgrades are found. The count cap keeps the loop
        // finite when fewer than three exist: with two upgrades it stops at two.
        while (picked.Count < 3 && picked.Count < allUpgrades.Count)
        {
            int randomIndex = Random.Range(0, allUpgrades.Count);
            UpgradeOption candidate = allUpgrades[randomIndex];
            if (!picked.Contains(candidate))
            {
                picked.Add(candidate);
            }
        }

        foreach (UpgradeOption upgrade in picked)
        {
            GameObject buttonObject = Instantiate(upgradeButtonPrefab, upgradeParent);
            UpgradeOptionButton uButton = buttonObject.GetComponent<UpgradeOptionButton>();
            if (uButton != null)
            {
                uButton.Setup(upgrade);
            }

            Button btn = buttonObject.GetComponent<Button>();
            if (btn != null)
            {
                // The lambda captures this iteration's uButton, so each button calls back with its
                // own upgrade.
                btn.onClick.AddListener(() =>
                {
                    uButton.OnClicked();
                });
            }
        }
    }

    public void ApplyUpgrade(UpgradeOption chosenUpgrade, UpgradeOptionButton clickedButton)
    {
        Debug.Log("Upgrade Selected: " + chosenUpgrade.upgradeName);

        // A failed purchase returns before charging and before StartNextWave, so the shop stays
        // open.
        if (GameManager.Instance.playerMoney < chosenUpgrade.price)
        {
            Debug.Log("Not enough money!");
            return;
        }

        GameManager.Instance.playerMoney -= chosenUpgrade.price;

        if (chosenUpgrade.upgradeName == "Great Genetics")
        {
            WhiteBloodCell[] whiteCells = FindObjectsOfType<WhiteBloodCell>();
            foreach (WhiteBloodCell cell in whiteCells)
            {
                // Halving the interval doubles the shooting rate (1 becomes 0.5 seconds between
                // shots), and only cells that exist now are changed.
                cell.fireRate *= 0.5f;
            }
        }
        else if (chosenUpgrade.upgradeName == "Vaccine (RARE)")
        {
            // Every matching cell is cloned in place, and each clone is registered with GameManager
            // as the spawners do, so the live-cell count still matches the actual number of cells.
            GameObject[] allCells = GameObject.FindGameObjectsWithTag("PlayerCell");
            foreach (GameObject cell in allCells)
            {
                // The name filter matches the one CountRedBloodCells uses for the Lives display.
                if (cell.name.Contains("Red") || cell.name.Contains("Blood"))
                {
                    Instantiate(cell, cell.transform.position, Quaternion.identity);
                    GameManager.Instance.RegisterPlayerCell();
                }
            }
        }
        else if (chosenUpgrade.upgradeName == "Health Insurance")
        {
            if (bloodSpawner != null)
            {
                // Each purchase multiplies by 0.7, so it compounds: 5 seconds becomes 3.5, then
                // 2.45.
                bloodSpawner.spawnInterval *= 0.7f;
            }
        }
        else if (chosenUpgrade.upgradeName == "Youth")
        {
            if (whiteBloodSpawner != null)
            {
                whiteBloodSpawner.spawnInterval *= 0.7f;
            }
        }

        // Update HUD directly
        VirusSpawner hudSpawner = FindObjectOfType<VirusSpawner>();
        if (hudSpawner != null)
        {
            hudSpawner.UpdateAllHUD();
        }

        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlayPurchase();
        }

        // Closing the shop here releases WaveLoop's wait, which begins the next wave.
        virusSpawner.StartNextWave();
    }

    public void RefreshShop()
    {
        Debug.Log("Refreshing Shop...");
        PopulateUpgrades();
        DisplayRandomUpgrades();
    }
}
