/*
 * Hurts the player at most once per MummyAI hitbox window. The first qualifying enter or stay
 * contact deals damage, then internalEnable stays off until enableHitbox goes false.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Handles the mummy's melee attack collider, dealing damage to the player in short windows.
/// </summary>
public class MummyAttackDamage : MonoBehaviour
{
    [SerializeField] private MummyAI mummyAI;
    private bool internalEnable = true;

    [Header("Attack Damage Settings")]
    public float damage;

    private void OnTriggerEnter2D(Collider2D other)
    {
        TryDamagePlayer(other);
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        TryDamagePlayer(other);
    }

    private void TryDamagePlayer(Collider2D other)
    {
        if (other.CompareTag("Player") && mummyAI.enableHitbox && internalEnable)
        {
            // StartCoroutine runs up to the first yield at once, so internalEnable is already
            // false before damage applies, and later stay calls in the same window do nothing.
            StartCoroutine(TemporarilyDisableHitbox());
            other.GetComponent<PlayerHealth>().TakeDamage(damage);
        }
    }

    private IEnumerator TemporarilyDisableHitbox()
    {
        internalEnable = false;
        while (mummyAI.enableHitbox)
        {
            yield return null;
        }
        internalEnable = true;
    }
}
