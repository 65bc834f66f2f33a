/*
 * Holds the run's shared state (wave, money, best wave and the count of live player cells) behind
 * a static Instance used by the spawners, cells and shop. Spawners and the shop call
 * RegisterPlayerCell, and cells call UnregisterPlayerCell when they die. Once the first cell has
 * registered, Update ends the game when the count reaches zero. GameOver freezes time, saves a new
 * best wave to PlayerPrefs and shows the panel, and the restart and menu methods restore timeScale
 * before loading a scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    public int currentWave = 0;
    public int playerMoney = 10;
    public int highestWaveReached = 0;

    public GameObject gameOverPanel;
    private bool isGameOver = false;
    private bool firstBloodSpawned = false; // Track if first blood has spawned
    private int playerCellCount = 0; // How many player cells currently alive
    private TextMeshProUGUI gameOverHighestWaveText;

    void Awake()
    {
        // A second manager in the same scene destroys itself, and without DontDestroyOnLoad this
        // instance ends with its scene.
        if (Instance == null)
            Instance = this;
        else
            Destroy(gameObject);
    }

    void Start()
    {
        if (gameOverPanel != null)
        {
            gameOverHighestWaveText = gameOverPanel.GetComponentInChildren<TextMeshProUGUI>();
            gameOverPanel.SetActive(false);
        }

        if (PlayerPrefs.HasKey("HighestWave"))
        {
            highestWaveReached = PlayerPrefs.GetInt("HighestWave");
            Debug.Log("Loaded Highest Wave: " + highestWaveReached);
        }
    }

    void Update()
    {
        if (isGameOver) return;

        // ONLY check for Game Over if first blood spawned
        if (!firstBloodSpawned)
            return;

        // Using <= also ends the game if the count has gone below zero.
        if (playerCellCount <= 0)
        {
            GameOver();
        }
    }

    public void RegisterPlayerCell()
    {
        playerCellCount++;
        Debug.Log("Registered a player cell. Total now: " + playerCellCount);

        // If this is the first blood, mark that first blood has spawned
        if (!firstBloodSpawned)
        {
            firstBloodSpawned = true;
        }
    }

    public void UnregisterPlayerCell()
    {
        playerCellCount--;
        Debug.Log("Player cell died. Total now: " + playerCellCount);
    }

    public void AddMoney(int amount)
    {
        playerMoney += amount;
        Debug.Log("Earned money! New balance: $" + playerMoney);

        // Update HUD directly
        VirusSpawner virusSpawner = FindObjectOfType<VirusSpawner>();
        if (virusSpawner != null)
        {
            virusSpawner.UpdateAllHUD();
        }
    }

    void GameOver()
    {
        isGameOver = true;
        // timeScale 0 halts deltaTime-based timers and WaitForSeconds, and RestartGame and
        // GoToMainMenu set it back to 1 before loading.
        Time.timeScale = 0f;
        Debug.Log("GAME OVER!");

        if (currentWave > highestWaveReached)
        {
            highestWaveReached = currentWave;
            PlayerPrefs.SetInt("HighestWave", highestWaveReached);
            PlayerPrefs.Save();
            Debug.Log("New Highest Wave Saved: " + highestWaveReached);
        }

        if (gameOverPanel != null)
        {
            gameOverPanel.SetActive(true);
            if (gameOverHighestWaveText != null)
            {
                gameOverHighestWaveText.text = "Highest Wave: " + highestWaveReached;
            }
        }
    }

    public void RestartGame()
    {
        Debug.Log("Restarting game...");
        Time.timeScale = 1f;
        SceneManager.LoadScene("GameScene");
    }

    public void GoToMainMenu()
    {
        Debug.Log("Going to Main Menu...");
        Time.timeScale = 1f;
        SceneManager.LoadScene("MainMenu");
    }

    public bool IsShopOpen()
    {
        VirusSpawner spawner = FindObjectOfType<VirusSpawner>();
        return spawner != null && spawner.IsShopOpen();
    }
}
