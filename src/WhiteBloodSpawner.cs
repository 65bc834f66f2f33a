/*
 * Defines three ordered tiers, Common, Rare and VeryRare, valued 0, 1 and 2.
 */
using UnityEngine;

public class WhiteBloodSpawner : MonoBehaviour
{
    public GameObject whiteBloodCellPrefab;
    public float spawnInterval = 8f;
    private float timer = 0f;
    public bool gameStarted = false;
    void Update()
    {
        if (!gameStarted) return;

        timer += Time.deltaTime;
        if (timer >= spawnInterval)
        {
            SpawnWhiteBloodCell();
            // Resetting to zero rather than subtracting drops any overshoot, so spawns drift
            // slightly later than exact multiples of the interval.
            timer = 0f;
        }
    }
    void SpawnWhiteBloodCell()
    {
        Vector2 screenPosition = new Vector2(Random.Range(0, Screen.width), Random.Range(0, Screen.height));
        Vector2 worldPosition = Camera.main.ScreenToWorldPoint(screenPosition);

        GameObject cell = Instantiate(whiteBloodCellPrefab, worldPosition, Quaternion.identity);
        cell.transform.position = new Vector3(cell.transform.position.x, cell.transform.position.y, 1f);
        var rend = cell.GetComponent<SpriteRenderer>();
        if(rend != null)
        {
            rend.sortingLayerName = "Blood";
            rend.sortingOrder = 0;
        }
        if(GameManager.Instance != null)
        {
            GameManager.Instance.RegisterPlayerCell();
        }
    }
}
