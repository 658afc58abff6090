/*
 * Chases the player by setting the Rigidbody2D velocity straight to moveSpeed toward them, flips
 * to face them, and starts an attack within one unit. TriggerAttack and AttackCooldown share
 * attackCooldown, so only one attack runs at a time. The public enableHitbox flag, set by
 * EnableHitbox and DisableHitbox and read by RatDamage, also blocks new attacks.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Controls rat enemy AI: pursuing the player, melee attack state, and chilling-based movement changes.
/// </summary>
public class RatAI : MonoBehaviour
{
    private Rigidbody2D rb;
    private Transform player;

    [Header("References")]
    [SerializeField] private GameObject healthBar;
    [SerializeField] private Animator animator;
    [SerializeField] private EnemyHealth enemyHealth;
    [Header("Movement Settings")]
    public float moveSpeed;
    private float moveSpeedBase;
    [Header("Attack")]
    public float attackCooldownTime;
    public bool enableHitbox;
    private bool attackCooldown;

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        player = GameObject.Find("Cyrus").transform;
        // Captured once; Update overwrites moveSpeed from it every frame, using 60% while chilled.
        moveSpeedBase = moveSpeed;
    }

    // Update is called once per frame
    void Update()
    {
        if(player == null)
        {
            return;
        }
        
        if(enemyHealth.isChilled)
        {
            moveSpeed = moveSpeedBase * 0.6f;
        }
        else
        {
            moveSpeed = moveSpeedBase;
        }

        float distToPlayer = Vector2.Distance(transform.position, player.position);

        // Set rotation of the enemy
        bool goLeft = (player.position.x > transform.position.x);
        transform.localScale = new Vector3(goLeft ? 1 : -1, transform.localScale.y, 
                transform.localScale.z);

        // Set rotation of the healthbar
        healthBar.transform.localScale = new Vector3(goLeft ? 1 : -1, healthBar.transform.localScale.y, 
                healthBar.transform.localScale.z);

        if(distToPlayer <= 1f)
        {
            // During wind-up or cooldown the rat stops unless knockback is driving its velocity;
            // with only enableHitbox set, velocity is left as it is.
            if(!attackCooldown && !enableHitbox)
            {
                StartCoroutine(TriggerAttack());
            }
            else if(attackCooldown && !enemyHealth.takingKnockback)
            {
                rb.linearVelocity = Vector2.zero;
            }
        }
        else if(!enemyHealth.takingKnockback)
        {
            // Skipped during knockback, so this doesn't overwrite the knockback velocity.
            Vector2 direction = (player.position - transform.position).normalized * moveSpeed;
            rb.linearVelocity = direction;
        }
    }

    public void EnableHitbox()
    {
        enableHitbox = true;
    }

    public void DisableHitbox()
    {
        enableHitbox = false;
    }

    private IEnumerator TriggerAttack()
    {
        attackCooldown = true; // One attack at a time, from its wind-up on
        yield return new WaitForSeconds(0.1f);

        animator.CrossFade("RatAttack", 0f);

        StartCoroutine(AttackCooldown());
    }

    private IEnumerator AttackCooldown()
    {
        // The total lockout is the 0.1 s wind-up plus attackCooldownTime, e.g. 0.1 + 1 = 1.1 s.
        attackCooldown = true;
        yield return new WaitForSeconds(attackCooldownTime);
        attackCooldown = false;
    }
}
