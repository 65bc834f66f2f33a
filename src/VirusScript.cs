using UnityEngine;

/// <summary>
/// Enemy that chases the nearest player cell and pays out money when it dies.
/// </summary>
public class VirusScript : MonoBehaviour
{
    public float moveSpeed = 2f;
    public int health = 3;
    public float stopDistance = 0.5f;

    private Rigidbody2D rb;
    private SpriteRenderer sr;

    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        sr = GetComponent<SpriteRenderer>();

        if (sr != null)
        {
            sr.sortingLayerName = "Virus";
            // Placed on its own sorting layer so viruses draw above blood cells.
            sr.sortingOrder = 1;  // so viruses are always in front
        }
    }

    void Update()
    {
        if (rb == null)
            return;

        GameObject target = FindClosestPlayerCell();

        // When no targets are left the virus stops moving instead of drifting on its last
        // velocity.
        if (target == null)
        {
            rb.linearVelocity = Vector2.zero;
            return;
        }

        if (Vector2.Distance(transform.position, target.transform.position) > stopDistance)
        {
            Vector2 direction = (target.transform.position - transform.position).normalized;
            rb.linearVelocity = direction * moveSpeed;
        }
        else
        {
            rb.linearVelocity = Vector2.zero;
        }
    }

    /// <summary>
    /// Scans every PlayerCell-tagged object each frame; red and white cells are both valid targets.
    /// </summary>
    GameObject FindClosestPlayerCell()
    {
        GameObject[] playerCells = GameObject.FindGameObjectsWithTag("PlayerCell");
        GameObject closestTarget = null;
        float closestDistance = Mathf.Infinity;

        foreach (GameObject target in playerCells)
        {
            float distance = Vector2.Distance(transform.position, target.transform.position);
            if (distance < closestDistance)
            {
                closestDistance = distance;
                closestTarget = target;
            }
        }

        return closestTarget;
    }

    public void TakeDamage(int amount)
    {
        // Destroy waits for the end of the frame, so a second hit in the same frame finds the virus
        // already dead and pays nothing more.
        if (health <= 0)
            return;

        health -= amount;
        // Health can drop below zero on a big hit.
        if (health <= 0)
        {
            // Give money when virus dies
            if (GameManager.Instance != null)
            {
                // AddMoney already refreshes the HUD, so the refresh below repeats that work.
                GameManager.Instance.AddMoney(5); // Give 5 money per virus killed

                // Update HUD
                VirusSpawner virusSpawner = FindObjectOfType<VirusSpawner>();
                if (virusSpawner != null)
                {
                    virusSpawner.UpdateAllHUD();
                }
            }

            if (AudioManager.Instance != null)
            {
            AudioManager.Instance.PlaySfx(AudioManager.Instance.virusDeathSound);
            }

            Destroy(gameObject);
        }
    }
}
