/*
 * Moves a white blood cell toward the mouse cursor like the red cells and fires a bullet at the
 * nearest Virus within detectionRadius once every fireRate seconds. Touching a Virus unregisters
 * the cell from GameManager, refreshes the HUD and destroys it.
 */
using UnityEngine;

public class WhiteBloodCell : MonoBehaviour
{
    public float moveSpeed = 5f;
    public float stopDistance = 0.3f;

    public float detectionRadius = 5f;
    public float fireRate = 1f;
    public GameObject bulletPrefab;

    public Rigidbody2D myRigidbody;

    private float timer = 0f;

    void Start()
    {
        // Start takes the Rigidbody2D from this object, replacing any Inspector assignment.
        myRigidbody = GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        Vector3 mouseWorldPos3D = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector2 mouseWorldPos = new Vector2(mouseWorldPos3D.x, mouseWorldPos3D.y);

        if (Vector2.Distance(transform.position, mouseWorldPos) > stopDistance)
        {
            Vector2 moveDirection = (mouseWorldPos - (Vector2)transform.position).normalized;
            myRigidbody.linearVelocity = moveDirection * moveSpeed;
        }
        else
        {
            myRigidbody.linearVelocity = Vector2.zero;
        }

        HandleShooting();
    }

    void HandleShooting()
    {
        timer += Time.deltaTime;

        // fireRate is the interval in seconds, not shots per second. The timer keeps growing while
        // no virus is in range, so the first virus to come into range is shot at once.
        if (timer >= fireRate)
        {
            GameObject nearestVirus = FindNearestVirus();
            if (nearestVirus != null)
            {
                ShootAt(nearestVirus);
                timer = 0f;
            }
        }
    }

    GameObject FindNearestVirus()
    {
        GameObject[] viruses = GameObject.FindGameObjectsWithTag("Virus");
        GameObject closest = null;
        float closestDistance = Mathf.Infinity;

        foreach (GameObject virus in viruses)
        {
            float distance = Vector2.Distance(transform.position, virus.transform.position);
            // Viruses beyond detectionRadius are ignored even when they are the closest.
            if (distance < closestDistance && distance <= detectionRadius)
            {
                closestDistance = distance;
                closest = virus;
            }
        }

        return closest;
    }

    void ShootAt(GameObject target)
    {
        Vector2 direction = (target.transform.position - transform.position).normalized;
        GameObject bullet = Instantiate(bulletPrefab, transform.position, Quaternion.identity);
        Rigidbody2D bulletRb = bullet.GetComponent<Rigidbody2D>();
        // Bullet speed is fixed at 5 units per second along the direction at firing time, and the
        // bullet does not follow the target.
        bulletRb.linearVelocity = direction * 5f;
    }

    void OnCollisionEnter2D(Collision2D other)
    {
        if (other.collider.CompareTag("Virus"))
        {
            if (GameManager.Instance != null)
            {
                GameManager.Instance.UnregisterPlayerCell();
            }

            // Also update HUD
            VirusSpawner virusSpawner = FindObjectOfType<VirusSpawner>();
            if (virusSpawner != null)
            {
                virusSpawner.UpdateAllHUD();
            }

            Destroy(gameObject);
        }
    }
}
