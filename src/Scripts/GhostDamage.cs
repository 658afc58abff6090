/*
 * Damages the player on trigger contact while the ghost's sprite is visible, at most once per
 * second.
 */
using UnityEngine;

public class GhostDamage : MonoBehaviour
{
    private bool internalCooldown;
    [SerializeField] private SpriteRenderer spriteRenderer;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player") && !internalCooldown && spriteRenderer.enabled)
        {
            // Each hit removes baseHealth divided by 2.9, so three hits exceed the base health.
            // With a base of 100, one hit is about 34.5.
            float damage = PlayerHealth.baseHealth / 2.9f;
            other.GetComponent<PlayerHealth>().TakeDamage(damage);
            StartCoroutine(Cooldown());
        }
    }
    
    /// <summary>
    /// Stay repeats the check, so a player still inside takes another hit once the cooldown clears.
    /// </summary>
    private void OnTriggerStay2D(Collider2D other)
    {
        if (other.CompareTag("Player") && !internalCooldown && spriteRenderer.enabled)
        {
            float damage = PlayerHealth.baseHealth / 2.9f;
            other.GetComponent<PlayerHealth>().TakeDamage(damage);
            StartCoroutine(Cooldown());
        }
    }

    private System.Collections.IEnumerator Cooldown()
    {
        internalCooldown = true;
        yield return new WaitForSeconds(1f);
        internalCooldown = false;
    }
}
