/*
 * Steers a player blood cell toward the mouse cursor each frame and pays one unit of money every
 * moneyInterval seconds while the shop is closed. Touching a Virus collider unregisters the cell
 * from GameManager and destroys it.
 */
using UnityEngine;

public class BloodScript : MonoBehaviour
{
    public float moveSpeed = 5f;
    public float stopDistance = 0.3f;
    public Rigidbody2D myRigidbody;

    [Header("Passive Income")]
    public float moneyInterval = 5f; // Seconds between money rewards
    private float moneyTimer = 0f;

    void Update()
    {
        Vector3 mouseWorldPos3D = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector2 mouseWorldPos = new Vector2(mouseWorldPos3D.x, mouseWorldPos3D.y);

        // Inside stopDistance the velocity is zeroed, so the cell rests near the cursor instead of
        // being pushed past it each frame.
        if (Vector2.Distance(transform.position, mouseWorldPos) > stopDistance)
        {
            Vector2 moveDirection = (mouseWorldPos - (Vector2)transform.position).normalized;
            myRigidbody.linearVelocity = moveDirection * moveSpeed;
        }
        else
        {
            myRigidbody.linearVelocity = Vector2.zero;
        }

        // Handle passive money timer
        if (GameManager.Instance != null && !GameManager.Instance.IsShopOpen())
        {
            HandlePassiveMoney();
        }
    }

    private void HandlePassiveMoney()
    {
        moneyTimer += Time.deltaTime;

        if (moneyTimer >= moneyInterval)
        {
            // The timer resets to zero instead of subtracting moneyInterval, so time beyond the
            // interval is dropped: with moneyInterval 5, a 5.02-second total pays once and
            // restarts at 0.
            moneyTimer = 0f;
            GameManager.Instance.AddMoney(1);

            VirusSpawner virusSpawner = FindObjectOfType<VirusSpawner>();
            if (virusSpawner != null)
            {
                virusSpawner.UpdateAllHUD();
            }
        }
    }

    void OnCollisionEnter2D(Collision2D other)
    {
        if (other.collider.CompareTag("Virus"))
        {
            if (GameManager.Instance != null)
            {
                GameManager.Instance.UnregisterPlayerCell();
            }
            Destroy(gameObject);
        }
    }
}
