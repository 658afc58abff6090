/*
 * Makes the goblin chase the player, throw its spear once within 6 units, then walk to where the
 * spear landed, pick it up and chase again. Update steers and flips facing; TriggerAttack sets
 * attackCooldown and starts the throw through GoblinDamage.Throw. When the throw arc ends,
 * GoblinDamage starts FindSpear, which is the only place attackCooldown is cleared. While chilled,
 * speed drops to 60% and the throw takes longer.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Controls goblin enemy AI: pursuing the player, throwing/retrieving a spear, and chilling-based speed changes.
/// </summary>
public class GoblinAI : MonoBehaviour
{
    private Rigidbody2D rb;
    private Transform player;

    [Header("References")]
    [SerializeField] private GameObject healthBar;
    [SerializeField] private Animator animator;
    [SerializeField] private EnemyHealth enemyHealth;
    [SerializeField] private GameObject spear;
    [SerializeField] private GameObject spearHolder;
    [SerializeField] private GameObject warningSign;
    [Header("Movement Settings")]
    public float moveSpeed; // Movement speed
    private float moveSpeedBase;
    [Header("Attack")]
    public float attackCooldownTime;
    public bool enableHitbox;
    private bool attackCooldown;

    // Start is called before the first frame update
    void Start()
    {
        rb = this.gameObject.GetComponent<Rigidbody2D>();
        player = GameObject.Find("Cyrus").transform;
        // Keeping the unscaled speed lets Update recompute moveSpeed each frame without
        // compounding: a base of 5 gives 3 while chilled and 5 again afterwards.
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

        // Set rotation of the goblin
        bool goLeft = attackCooldown ? spear.transform.position.x > transform.position.x : player.position.x > transform.position.x;
        transform.localScale = new Vector3(goLeft ? 1 : -1, transform.localScale.y, 
                transform.localScale.z);

        // Set rotation of the healthbar
        healthBar.transform.localScale = new Vector3(goLeft ? 1 : -1, healthBar.transform.localScale.y, 
                healthBar.transform.localScale.z);

        // During cooldown, velocity belongs to TriggerAttack and FindSpear. Returning here also
        // skips the snap on the last line, so a thrown spear is not pulled back to the holder.
        if(attackCooldown)
        {
            return;
        }
        if(distToPlayer <= 6f && !enableHitbox)
        {
            StartCoroutine(TriggerAttack());
        }
        else if(!enemyHealth.takingKnockback)
        {
            // Knockback takes precedence: velocity is left alone so the knockback motion is not
            // overwritten.
            Vector2 direction = (player.position - transform.position).normalized * moveSpeed;
            rb.linearVelocity = direction;
        }
        spear.transform.position = spearHolder.transform.position;
    }

    private IEnumerator TriggerAttack()
    {
        // Set first so the next Update returns early and no second TriggerAttack starts while this
        // one runs.
        attackCooldown = true;
        rb.linearVelocity = Vector2.zero;

        // Throw duration in seconds: a chilled goblin's spear flies for 0.8 instead of 0.5.
        spear.GetComponent<GoblinDamage>().Throw(enemyHealth.isChilled ? 0.8f : 0.5f);
        warningSign.SetActive(true);
        animator.CrossFade("GoblinIdleAttack", 0);
        yield return new WaitForSeconds(0.75f);
        warningSign.SetActive(false);
    }

    public IEnumerator FindSpear()
    {
        animator.CrossFade("GoblinWalk", 0);
        Transform myTransform = this.transform;
        while (true)
        {
            // Stop if either transform is destroyed
            if (this == null || spear == null)
                yield break;

            if(enemyHealth.takingKnockback)
            {
                yield return null;
                continue;
            }

            float dist = Vector2.Distance(myTransform.position, spear.transform.position);

            // The goblin counts as having reached the spear within 0.25 units.
            if (dist <= 0.25f)  // threshold for "close enough"
                break;

            // Recalculate each frame in case the spear has moved
            Vector2 direction = ((Vector2)spear.transform.position - (Vector2)myTransform.position).normalized * moveSpeed;
            rb.linearVelocity = direction;

            yield return null;
        }
        rb.linearVelocity = Vector2.zero;

        animator.CrossFade("GoblinIdleAttack", 0f);
        yield return new WaitForSeconds(0.25f);

        spear.transform.SetPositionAndRotation(spearHolder.transform.position, Quaternion.Euler(0, 0, 0));
        // Parenting the spear to the goblin keeps it with the goblin until the next throw
        // unparents it.
        spear.transform.parent = this.gameObject.transform;
        
        yield return new WaitForSeconds(0.75f);

        animator.CrossFade("GoblinWalk", 0);
        // Clearing the cooldown lets Update resume chasing and attacking.
        attackCooldown = false;
    }
}
