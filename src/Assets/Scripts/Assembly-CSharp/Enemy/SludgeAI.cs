/*
 * A ranged slime enemy drifts toward the player in FixedUpdate and spits on a random 3 to 6 second
 * timer. Update counts the timer down and starts SpitAttack, which waits for spawnSpit to be
 * raised through SpitBoolean before creating the projectile. It then waits for the spit animation
 * to finish. While the enemy is immune, the timer is pushed back once per immunity period.
 */
using UnityEngine;
using System.Collections;

public class SludgeAI : MonoBehaviour
{
    #region Setup
    [SerializeField] private EnemyHealth enemyHealth;
    [SerializeField] private GameObject healthBar, warningSign;
    [SerializeField] private GameObject spit;
    public bool spawnSpit;
    public Animator animator;

    private GameObject player;
    private Rigidbody2D rb;
    public float moveSpeed;
    private float moveSpeedBase;

    public float spitTimer;
    private bool addingTime;

    void Start()
    {
        player = GameObject.Find("Cyrus");
        rb = gameObject.GetComponent<Rigidbody2D>();
        moveSpeedBase = moveSpeed;

        ResetSpitTimer();
    }

    void FixedUpdate()
    {
        #region Player Direction Code
        if (player.transform.position.x < gameObject.transform.position.x)
        {
            transform.localScale = new Vector3(1f, transform.localScale.y, transform.localScale.z);
            healthBar.transform.localScale = new Vector3(1f, healthBar.transform.localScale.y, healthBar.transform.localScale.z);
        }
        else
        {
            transform.localScale = new Vector3(-1f, transform.localScale.y, transform.localScale.z);
            healthBar.transform.localScale = new Vector3(-1f, healthBar.transform.localScale.y, healthBar.transform.localScale.z);
        }
        #endregion

        #region Chase Code
        Vector2 directionToCyrus = ((Vector2)player.transform.position - rb.position).normalized;
        if (!enemyHealth.takingKnockback)
        {
            rb.MovePosition(rb.position + moveSpeed * Time.fixedDeltaTime * directionToCyrus);
        }
        #endregion
    }

    private void SpitBoolean()
    {
        spawnSpit = true;
    }

    void Update()
    {
        #region Icon Conditions
        if (enemyHealth.isChilled)
        {
            moveSpeed = moveSpeedBase * 0.6f;
        }
        else
        {
            moveSpeed = moveSpeedBase;
        }

        // addingTime latches the delay: 0.3 seconds is added on the first immune frame only, and
        // the latch clears when immunity ends. For example, a timer at 1.0 becomes 1.3 once, not
        // 1.3 plus 0.3 per frame.
        if (enemyHealth.isImmune && !addingTime)
        {
            AddTime(0.3f);
        }
        else if (!enemyHealth.isImmune)
        {
            addingTime = false;
        }
        #endregion
        spitTimer -= Time.deltaTime;

        // The timer restarts as soon as an attack begins, not when it finishes.
        if (spitTimer <= 0f)
        {
            StartCoroutine(SpitAttack());
            ResetSpitTimer();
        }
    }
    #endregion

    #region Spit Code
    private IEnumerator SpitAttack()
    {
        animator.CrossFade("SlimeSpit", 0f);
        warningSign.SetActive(true);

        // This waits until spawnSpit is raised, for example by SpitBoolean; clearing it right
        // after makes the next attack wait again.
        while (!spawnSpit)
        {
            yield return null;
        }

        spawnSpit = false;
        GameObject spitObject = Instantiate(spit, this.rb.position, Quaternion.identity);
        spitObject.GetComponent<SludgeSpitDamage>().SetCreator(this.gameObject);

        // The walking animation is held back until the spit clip has played through once or
        // another state has taken over.
        while (animator.GetCurrentAnimatorStateInfo(0).IsName("SlimeSpit") && animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            yield return null;
        }

        animator.CrossFade("SlimeWalking", 0f);
        warningSign.SetActive(false);
    }

    public void AddTime(float time)
    {
        addingTime = true;
        spitTimer += time;
    }

    void ResetSpitTimer()
    {
        spitTimer = Random.Range(3.0f, 6.0f);
    }
    #endregion
}
