/*
 * Damages the player on trigger contact, then disables the hitbox so it cannot hit again until
 * something re-enables it.
 */
using UnityEngine;

public class BatDamage : MonoBehaviour
{
    public float damage;
    public CircleCollider2D hitbox;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player") && hitbox.enabled)
        {
            other.gameObject.GetComponent<PlayerHealth>().TakeDamage(damage);
            hitbox.enabled = false;
        }
    }
}
