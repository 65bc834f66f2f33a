/*
 * While gameStarted is set, spawns one blood cell at a random on-screen point every spawnInterval
 * seconds. It registers each cell with GameManager so the live-cell count and game-over check
 * include it. VirusSpawner clears gameStarted when the shop opens and sets it when a wave starts.
 */
using UnityEngine;

public class BloodSpawner : MonoBehaviour
{
    public GameObject bloodCellPrefab;
    public float spawnInterval = 5f;
    private float timer = 0f;
    public bool gameStarted = false;

    void Update()
    {
        if (!gameStarted)
            return;

        timer += Time.deltaTime;

        if (timer >= spawnInterval)
        {
            SpawnBloodCell();
            timer = 0f;
        }
    }

    void SpawnBloodCell()
    {
        // A random pixel inside the screen rectangle is converted to world space, and the Vector2
        // assignment drops its z.
        Vector2 spawnPosition = Camera.main.ScreenToWorldPoint(new Vector2(
            Random.Range(0, Screen.width),
            Random.Range(0, Screen.height)
        ));

        GameObject newBloodCell = Instantiate(bloodCellPrefab, spawnPosition, Quaternion.identity);

        // z is set to 1 after spawning, behind viruses, which VirusSpawner places at z -0.1.
        newBloodCell.transform.position = new Vector3(newBloodCell.transform.position.x, newBloodCell.transform.position.y, 1f);

        SpriteRenderer sr = newBloodCell.GetComponent<SpriteRenderer>();
        if (sr != null)
        {
            sr.sortingLayerName = "Blood";
            sr.sortingOrder = 0;
        }

        // Register a new player cell
        if (GameManager.Instance != null)
        {
            GameManager.Instance.RegisterPlayerCell();
        }
    }

    public void ResetSpawner()
    {
        timer = 0f;
        gameStarted = false;
    }
}
