/*
 * Damages the player on trigger contact while the linked SkeletonAI has damage enabled, then
 * blocks further hits from this component for one second.
 */
using UnityEngine;
using System.Collections;

public class SkeletonDamage : MonoBehaviour
{
    #region Setup
    [SerializeField] private float damage;
    [SerializeField] private SkeletonAI skeletonAI;

    private bool internalCooldown;
    #endregion

    #region Damage Code
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player") && skeletonAI.damageEnabled && !internalCooldown && other.TryGetComponent<PlayerHealth>(out var player))
        {
            // Cooldown sets the flag before its first yield, so the flag is already set when
            // TakeDamage runs.
            StartCoroutine(Cooldown());
            player.TakeDamage(damage);
        }
    }

    private IEnumerator Cooldown()
    {
        internalCooldown = true;
        yield return new WaitForSeconds(1.0f);
        internalCooldown = false;
    }
    #endregion
}
