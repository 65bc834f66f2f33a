/*
 * Shows the best wave saved in PlayerPrefs under "HighestWave", or 0 when none is stored, each
 * time the menu is enabled, and StartGame loads GameScene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class MainMenu : MonoBehaviour
{
    public TextMeshProUGUI highestWaveText;

    void OnEnable()
    {
        UpdateHighestWave();
    }

    private void UpdateHighestWave()
    {
        if (highestWaveText != null)
        {
            int highestWave = PlayerPrefs.GetInt("HighestWave", 0);
            highestWaveText.text = "Highest Wave: " + highestWave;
            Debug.Log("Updated Main Menu Highest Wave: " + highestWave);
        }
    }

    public void StartGame()
    {
        SceneManager.LoadScene("GameScene");
    }
}
