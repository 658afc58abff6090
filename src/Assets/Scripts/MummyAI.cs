/*
 * Drives a melee enemy each frame: it faces the player, steers its Rigidbody2D with
 * frame-rate-independent smoothing toward a point one unit below the player, and starts an attack
 * once within one unit of that point. TriggerAttack and AttackCooldown share the attackCooldown
 * flag, so only one attack runs at a time. The public enableHitbox flag, set through EnableHitbox
 * and DisableHitbox, also blocks new attacks.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Controls mummy behavior: approaching the player, attacking, and slowing during chill effects.
/// </summary>
public class MummyAI : MonoBehaviour
{
    private Rigidbody2D rb;
    private Transform player;
    private float moveSpeedBase;

    [Header("References")]
    [SerializeField] private GameObject healthBar;
    [SerializeField] private Animator animator;
    [SerializeField] private EnemyHealth enemyHealth;

    [Header("Movement")]
    public float moveSpeed = 5f; // Movement speed
    public float inertia = 0.9f;

    [Header("Attack")]
    public float attackCooldownTime;
    public bool enableHitbox;
    
    private bool attackCooldown;

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        player = GameObject.Find("Cyrus").transform;
        // Speed as it stands at Start; Update rewrites moveSpeed from this every frame, so later
        // changes to moveSpeed don't last.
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
            // Chilled enemies move at 60% of base speed, e.g. 5 becomes 3.
            moveSpeed = moveSpeedBase * 0.6f;
        }
        else
        {
            moveSpeed = moveSpeedBase;
        }

        Vector2 playerTarget = new Vector2(player.position.x, player.position.y - 1);
        float distToPlayer = Vector2.Distance(transform.position, playerTarget);

        // Set rotation of the enemy
        bool goLeft = (playerTarget.x > transform.position.x);
        transform.localScale = new Vector3(goLeft ? 1 : -1, transform.localScale.y, 
                transform.localScale.z);

        // Set rotation of the healthbar
        healthBar.transform.localScale = new Vector3(goLeft ? 1 : -1, healthBar.transform.localScale.y, 
                healthBar.transform.localScale.z);

        if(distToPlayer <= 1f)
        {
            // During wind-up or cooldown the mummy stops unless knockback is driving its velocity;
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
        else
        {
            Vector2 direction = (playerTarget - (Vector2)transform.position).normalized * moveSpeed;
            // Fraction of the velocity gap closed this frame; with inertia 0.9, one second leaves
            // 90% of the gap whatever the frame rate, and a 1/60 s frame gives a bias of about
            // 0.0018.
            var bias = 1f - Mathf.Pow(inertia, Time.deltaTime);
            rb.linearVelocity = Vector2.Lerp(rb.linearVelocity, direction, bias);
        }
    }

    private IEnumerator TriggerAttack()
    {
        attackCooldown = true; // One attack at a time, from its wind-up on
        yield return new WaitForSeconds(0.1f);

        animator.CrossFade("MummyAttack", 0f);

        StartCoroutine(AttackCooldown());
    }

    public void EnableHitbox()
    {
        enableHitbox = true;
    }

    public void DisableHitbox()
    {
        enableHitbox = false;
    }

    private IEnumerator AttackCooldown()
    {
        // The lockout spans the 0.1 s wind-up plus attackCooldownTime, because TriggerAttack
        // already set this flag.
        attackCooldown = true;
        yield return new WaitForSeconds(attackCooldownTime);
        attackCooldown = false;
    }
}
