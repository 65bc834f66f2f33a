/*
 * Drives the wave cycle from one WaveLoop coroutine. Each pass opens the shop, pauses both blood
 * spawners and waits for the shop panel to close. It then raises the wave number, copies it to
 * GameManager and spawns that wave's viruses off screen. The next shop opens once no Virus-tagged
 * object is left, and each cleared wave adds two viruses and shortens the spawn delay.
 * StartNextWave hides the panel and resumes the blood spawners, and UpdateAllHUD redraws wave,
 * money and live red cells.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;

public class VirusSpawner : MonoBehaviour
{
    public GameObject virusPrefab;
    public GameObject eliteVirusPrefab;
    public Transform player;

    public float spawnDelayBetweenViruses = 0.5f;
    public int virusesPerWave = 5;

    /// <summary>
    /// This is the chance per virus of spawning an elite: 0.1 means about one in ten.
    /// </summary>
    [Range(0, 1f)] public float eliteSpawnChance = 0.1f;

    public GameObject shopPanel;

    public TextMeshProUGUI waveText;
    public TextMeshProUGUI moneyText;
    public TextMeshProUGUI lifeText;

    /// <summary>
    /// Wave counter kept here and copied to GameManager.currentWave when a wave begins;
    /// ResetSpawner returns it to 0.
    /// </summary>
    private int internalWave = 0;
    private Camera mainCam;
    private bool isSpawning = false;
    private Coroutine waveCoroutine;
    private Coroutine spawnCoroutine;

    private ShopManager shopManager;

    void Start()
    {
        mainCam = Camera.main;
        shopManager = FindObjectOfType<ShopManager>();

        waveCoroutine = StartCoroutine(WaveLoop());
        UpdateAllHUD();
    }

    IEnumerator WaveLoop()
    {
        while (true)
        {
            if (shopManager != null)
            {
                shopManager.RefreshShop();
            }

            shopPanel.SetActive(true);
            UpdateAllHUD();

            BloodSpawner bloodSpawner = FindObjectOfType<BloodSpawner>();
            if (bloodSpawner != null)
            {
                bloodSpawner.gameStarted = false;
            }

            WhiteBloodSpawner whiteSpawner = FindObjectOfType<WhiteBloodSpawner>();
            if (whiteSpawner != null)
            {
                whiteSpawner.gameStarted = false;
            }

            // The loop resumes only when something hides shopPanel, which StartNextWave does.
            yield return new WaitUntil(() => !shopPanel.activeSelf);

            internalWave++;
            UpdateAllHUD();

            if (GameManager.Instance != null)
            {
                GameManager.Instance.currentWave = internalWave;
            }

            isSpawning = true;
            spawnCoroutine = StartCoroutine(SpawnViruses());

            // After this one-second wait, the wave counts as cleared the first time no
            // Virus-tagged object exists. Setting isSpawning false then stops SpawnViruses from
            // placing any viruses still left in its loop.
            yield return new WaitForSeconds(1f);
            yield return new WaitUntil(() => GameObject.FindGameObjectsWithTag("Virus").Length == 0);

            isSpawning = false;

            // Difficulty rises with each cleared wave: 5, 7, 9 viruses, with delays of 0.5, 0.45
            // and 0.4 seconds, down to a floor of 0.1 seconds.
            virusesPerWave += 2;
            spawnDelayBetweenViruses = Mathf.Max(0.1f, spawnDelayBetweenViruses - 0.05f);
        }
    }

    public void StartNextWave()
    {
        shopPanel.SetActive(false);

        BloodSpawner bloodSpawner = FindObjectOfType<BloodSpawner>();
        if (bloodSpawner != null)
        {
            bloodSpawner.gameStarted = true;
        }

        WhiteBloodSpawner whiteSpawner = FindObjectOfType<WhiteBloodSpawner>();
        if (whiteSpawner != null)
        {
            whiteSpawner.gameStarted = true;
        }

        UpdateAllHUD();
    }

    IEnumerator SpawnViruses()
    {
        for (int i = 0; i < virusesPerWave; i++)
        {
            if (!isSpawning)
                yield break;

            Vector2 spawnPosition = GetRandomOffScreenPosition();

            // The null check falls back to the normal prefab when no elite prefab is assigned.
            bool isElite = Random.value < eliteSpawnChance && eliteVirusPrefab != null;

            GameObject virusToSpawn = isElite ? eliteVirusPrefab : virusPrefab;
            GameObject virus = Instantiate(virusToSpawn, spawnPosition, Quaternion.identity);

            // The tag makes the virus count in WaveLoop's wait and lets bullets and white cells
            // target it.
            virus.tag = "Virus";

            if (isElite)
            {
                virus.transform.localScale *= 1.5f;

                VirusScript vs = virus.GetComponent<VirusScript>();
                if (vs != null)
                {
                    // Elite health is three times the prefab's: 3 becomes 9.
                    vs.health *= 3;
                }

                SpriteRenderer sr = virus.GetComponent<SpriteRenderer>();
                if (sr != null)
                {
                    sr.color = Color.red;
                }

                Debug.Log("⭐ Elite Virus Spawned!");
            }
            else
            {
                Debug.Log("Normal Virus Spawned.");
            }

            // z -0.1 puts the virus in front of blood cells, which BloodSpawner places at z 1.
            virus.transform.position = new Vector3(virus.transform.position.x, virus.transform.position.y, -0.1f);

            yield return new WaitForSeconds(spawnDelayBetweenViruses);
        }
    }

    Vector2 GetRandomOffScreenPosition()
    {
        Vector2 screenSize = new Vector2(Screen.width, Screen.height);
        // The screen corners in world space give the visible rectangle, and the chosen edge is
        // offset 0.5 units outside it.
        Vector2 bottomLeft = mainCam.ScreenToWorldPoint(Vector2.zero);
        Vector2 topRight = mainCam.ScreenToWorldPoint(screenSize);

        // Edges are 0 left, 1 right, 2 top and 3 bottom, and the other coordinate is random along
        // that edge.
        int edge = Random.Range(0, 4);
        Vector2 spawnPosition = Vector2.zero;

        switch (edge)
        {
            case 0:
                spawnPosition = new Vector2(bottomLeft.x - 0.5f, Random.Range(bottomLeft.y, topRight.y));
                break;
            case 1:
                spawnPosition = new Vector2(topRight.x + 0.5f, Random.Range(bottomLeft.y, topRight.y));
                break;
            case 2:
                spawnPosition = new Vector2(Random.Range(bottomLeft.x, topRight.x), topRight.y + 0.5f);
                break;
            case 3:
                spawnPosition = new Vector2(Random.Range(bottomLeft.x, topRight.x), bottomLeft.y - 0.5f);
                break;
        }

        return spawnPosition;
    }

    public void ResetSpawner()
    {
        Debug.Log("Resetting VirusSpawner...");

        if (waveCoroutine != null)
        {
            StopCoroutine(waveCoroutine);
        }

        // A wave that is still spawning stops too, so no viruses arrive in the reopened shop.
        if (spawnCoroutine != null)
        {
            StopCoroutine(spawnCoroutine);
        }
        isSpawning = false;

        // These are the fields' starting values; a fresh WaveLoop then reopens the shop.
        internalWave = 0;
        virusesPerWave = 5;
        spawnDelayBetweenViruses = 0.5f;

        waveCoroutine = StartCoroutine(WaveLoop());

        UpdateAllHUD();
    }

    public void UpdateAllHUD()
    {
        if (waveText != null)
        {
            waveText.text = "Wave: " + internalWave;
        }
        if (moneyText != null)
        {
            moneyText.text = "Money: $" + (GameManager.Instance != null ? GameManager.Instance.playerMoney : 0);
        }
        if (lifeText != null)
        {
            int redBloodCells = CountRedBloodCells();
            lifeText.text = "Lives: " + redBloodCells;
        }
    }

    private int CountRedBloodCells()
    {
        int count = 0;
        GameObject[] playerCells = GameObject.FindGameObjectsWithTag("PlayerCell");
        foreach (GameObject cell in playerCells)
        {
            // Cells are counted by name, so only PlayerCell objects whose names contain Red or
            // Blood count as lives.
            if (cell.name.Contains("Red") || cell.name.Contains("Blood"))
            {
                count++;
            }
        }
        return count;
    }

    public bool IsShopOpen()
    {
        return shopPanel != null && shopPanel.activeSelf;
    }
}
