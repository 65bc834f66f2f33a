/*
 * Deals one point of damage to the first Virus-tagged trigger it enters and then destroys itself;
 * a bullet that hits nothing is destroyed five seconds after Start.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Virus"))
        {
            VirusScript virus = other.GetComponent<VirusScript>();
            if (virus != null)
            {
                virus.TakeDamage(1);
            }

            Destroy(gameObject);
        }
    }

    // Auto-destroy if no hit after a few seconds
    void Start()
    {
        Destroy(gameObject, 5f);
    }
}
