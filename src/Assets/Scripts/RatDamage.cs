/*
 * Deals the rat's melee damage to a collider tagged Player while RatAI.enableHitbox is set, at
 * most once per hitbox window.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Handles rat melee attack hit detection and damage while attack windows are active.
/// </summary>
public class RatDamage : MonoBehaviour
{
    [SerializeField] private RatAI ratAI;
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
        if (other.CompareTag("Player") && ratAI.enableHitbox && internalEnable)
        {
            // Started first, so internalEnable drops at once; it stays off until enableHitbox
            // clears, so staying in the trigger through one window deals damage only once.
            StartCoroutine(TemporarilyDisableHitbox());
            other.GetComponent<PlayerHealth>().TakeDamage(damage);
        }
    }

    private IEnumerator TemporarilyDisableHitbox()
    {
        internalEnable = false;
        while (ratAI.enableHitbox)
        {
            yield return null;
        }
        internalEnable = true;
    }
}
