/*
 * A melee enemy walks straight at the player; once within spacing distance it stops, shows a
 * warning, then leaps along an arc toward the player and rests for a cooldown. The canLunge flag
 * gates everything: while it is false, facing is frozen, chasing stops and velocity is held at
 * zero, so the Lunge coroutine alone moves the transform. Chill scales speed and spacing to 60
 * percent, recomputed from base values each frame.
 */
using UnityEngine;
using System.Collections;

public class SkeletonAI : MonoBehaviour
{
    #region Setup
    private Rigidbody2D rb;
    private Transform player;
    [SerializeField] private EnemyHealth enemyHealth;
    private Animator animator;
    [SerializeField] private GameObject healthBar;
    [SerializeField] private GameObject warningSign;
    public bool damageEnabled;
    [SerializeField] private Transform shadow;
    private bool canLunge = true;

    private Vector2 moveDir;
    [SerializeField] private float moveSpeed;
    private float moveSpeedBase;

    [Header("Distance Settings")]
    [SerializeField] private float spacingDistance;
    private float spacingDistanceBase;

    [SerializeField] private float lungeDuration;
    [SerializeField] private float lungeHeight;
    [SerializeField] private float lungeDistance;
    [SerializeField] private float lungeCooldown;

    [SerializeField] private float preLungeDelay;

    void Start()
    {
        rb = gameObject.GetComponent<Rigidbody2D>();
        player = GameObject.Find("Cyrus").transform;
        animator = GetComponent<Animator>();
        // These are captured before any chill applies, so they keep the inspector values and the
        // 0.6 factor never compounds.
        spacingDistanceBase = spacingDistance;
        moveSpeedBase = moveSpeed;
    }

    void Update()
    {
        #region Icon Conditions
        if (enemyHealth.isChilled)
        {
            // Example: a base spacing of 5 becomes 3 while chilled, so a chilled skeleton must get
            // closer before it lunges, and its leap is shorter.
            spacingDistance = spacingDistanceBase * 0.6f;
            moveSpeed = moveSpeedBase * 0.6f;
        }
        else
        {
            spacingDistance = spacingDistanceBase;
            moveSpeed = moveSpeedBase;
        }
        #endregion

        #region Player Direction Code
        if (canLunge)
        {
            if (player.transform.position.x < transform.position.x)
            {
                transform.localScale = new Vector3(-1f, 1f, transform.localScale.z);
                healthBar.transform.localScale = new Vector3(-1f, healthBar.transform.localScale.y, healthBar.transform.localScale.z);
            }
            else
            {
                transform.localScale = new Vector3(1f, 1f, transform.localScale.z);
                healthBar.transform.localScale = new Vector3(1f, healthBar.transform.localScale.y, healthBar.transform.localScale.z);
            }
        }
        #endregion

        #region Chase Code
        // Lunge clears canLunge before its first yield, so only one coroutine starts even though
        // this check runs every frame.
        if (Vector2.Distance(transform.position, player.transform.position) < spacingDistance && canLunge)
        {
            StartCoroutine(Lunge());
        }
        else if (canLunge)
        {
            HandleChase();
        }
        else
        {
            rb.linearVelocity = Vector2.zero;
        }
        #endregion
    }
    #endregion

    #region AI Init
    void HandleChase()
    {
        if (!animator.GetCurrentAnimatorStateInfo(0).IsName("SkeletonWalk"))
        {
            animator.CrossFade("SkeletonWalk", 0f);
        }

        Vector2 directionToCyrus = player.position - transform.position;
        moveDir = directionToCyrus.normalized;
        rb.linearVelocity = moveDir * moveSpeed;
    }

    private IEnumerator Lunge()
    {
        canLunge = false;
        // Knockback is zeroed through the wind-up and leap so hits do not shift the scripted path;
        // it becomes 20 once the leap lands.
        enemyHealth.knockbackForce = 0f;
        warningSign.SetActive(true);
        animator.CrossFade("SkeletonIdle", 0f);
        yield return new WaitForSeconds(preLungeDelay);
        warningSign.SetActive(false);

        animator.CrossFade("SkeletonAttackAnimation", 0f);


        Vector2 start = transform.position;
        Vector2 directionToCyrus = (player.position - transform.position).normalized;

        // The leap length is spacingDistance, and the ray only tests the Walls layer.
        RaycastHit2D hit = Physics2D.Raycast(start, directionToCyrus, spacingDistance, LayerMask.GetMask("Walls"));
        Vector2 end;

        if (hit.collider != null)
        {
            Vector2 hitPoint = hit.point;
            // This stops one unit short of the wall along the lunge direction; a hit at (4,0)
            // while moving along (1,0) ends at (3,0).
            end = hitPoint - directionToCyrus;
        }
        else
        {
            end = start + directionToCyrus * spacingDistance;
        }

        float timer = 0f;

        while (timer < lungeDuration)
        {
            // t runs from 0 toward 1; sin(t·π) is 0 at both ends and peaks at lungeHeight halfway,
            // giving a hop while the shadow follows the ground line one unit below.
            float t = timer / lungeDuration;
            Vector2 horizontal = Vector2.Lerp(start, end, t);
            float vertical = Mathf.Sin(t * Mathf.PI) * lungeHeight;

            transform.position = new Vector3(horizontal.x, horizontal.y + vertical, transform.position.z);
            shadow.position = new Vector3(horizontal.x, horizontal.y - 1f, transform.position.z);

            timer += Time.deltaTime;
            yield return null;
        }

        damageEnabled = false;

        enemyHealth.knockbackForce = 20f;
        // The loop exits with t just under 1, so the final position is snapped exactly to end.
        transform.position = new Vector3(end.x, end.y, transform.position.z);
        shadow.position = new Vector3(end.x, end.y - 1f, transform.position.z);

        rb.linearVelocity = Vector2.zero;
        animator.CrossFade("SkeletonIdle", 0f);

        yield return new WaitForSeconds(lungeCooldown);
        canLunge = true;
    }

    /// <summary>
    /// Lunge sets this flag back to false after each leap lands.
    /// </summary>
    public void DamageEnabled()
    {
        damageEnabled = true;
    }
    #endregion
}
