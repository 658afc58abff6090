/*
 * A boss starts once Run is called: it wanders between random points around roomCenter and, on a
 * random 6 to 9 second timer, turns into a bat. During the bat phase it is hidden and has no
 * collider or health bar, and both wandering and the countdown pause. SpawnBat restores it once
 * the bat object is gone. The batActive flag is the switch shared by FixedUpdate, Update and that
 * coroutine.
 */
using UnityEngine;
using System.Collections;

public class VampireAI : MonoBehaviour
{
    #region Setup
    [SerializeField] private GameObject bat;
    [SerializeField] private SpriteRenderer spriteRenderer;
    [SerializeField] private GameObject healthBar;
    [SerializeField] private BoxCollider2D boxCollider2D;
    [SerializeField] private GameObject warningSign;
    [SerializeField] private EnemyHealth enemyHealth;

    private bool active;
    private bool batActive;
    private bool movingToPosition;
    public Vector2 roomCenter;
    private Vector3 targetPosition;
    private float moveSpeed = 5f;
    private float moveSpeedBase;

    public float batTimer;
    private bool addingTime;

    void Start()
    {
        moveSpeedBase = moveSpeed;
    }

    /// <summary>
    /// Until this is called, FixedUpdate and Update return immediately.
    /// </summary>
    public void Run()
    {
        active = true;

        ResetBatTimer();
    }
    #endregion

    #region Movement
    void FixedUpdate()
    {
        if (!active) return;

        if (!movingToPosition && !batActive)
        {
            movingToPosition = true;
            // The box is uneven: x spans 10 either side of the center, y runs from 4 below to 5
            // above.
            targetPosition = new Vector3(Random.Range(roomCenter.x - 10f, roomCenter.x + 10f), Random.Range(roomCenter.y - 4f, roomCenter.y + 5f), transform.position.z);
        }

        if (movingToPosition && !batActive && !enemyHealth.takingKnockback)
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed step, so moveSpeed stays in
            // units per second.
            transform.position = Vector3.MoveTowards(transform.position, targetPosition, moveSpeed * Time.deltaTime);

            // This is compared after the step, so on reaching the target exactly the vampire faces
            // left.
            bool movingRight = targetPosition.x > transform.position.x;
            transform.localScale = new Vector3(movingRight ? 1 : -1, transform.localScale.y, transform.localScale.z);
            healthBar.transform.localScale = new Vector3(movingRight ? 1 : -1, healthBar.transform.localScale.y, healthBar.transform.localScale.z);

            if (Vector3.Distance(transform.position, targetPosition) < 0.1f)
            {
                movingToPosition = false;
            }
        }
    }
    #endregion

    #region Boss Summon Code
    void Update()
    {
        if (!active || batActive) return;

        #region Icon Conditions
        if (enemyHealth.isChilled)
        {
            moveSpeed = moveSpeedBase * 0.6f;
        }
        else
        {
            moveSpeed = moveSpeedBase;
        }

        // 0.75 seconds is added once per immunity period; the latch resets when immunity ends.
        if (enemyHealth.isImmune && !addingTime)
        {
            AddTime(0.75f);
        }
        else if (!enemyHealth.isImmune)
        {
            addingTime = false;
        }
        #endregion

        batTimer -= Time.deltaTime;

        // The warning shows for the last 0.35 seconds before a bat spawns.
        if (batTimer <= 0.35f)
        {
            warningSign.SetActive(true);
        }
        else
        {
            warningSign.SetActive(false);
        }

        if (batTimer <= 0f)
        {
            StartCoroutine(SpawnBat());
            ResetBatTimer();
        }
    }

    private IEnumerator SpawnBat()
    {
        batActive = true;

        spriteRenderer.enabled = false;
        warningSign.SetActive(false);
        healthBar.SetActive(false);
        boxCollider2D.enabled = false;

        GameObject batInstance = Instantiate(bat, transform.position, Quaternion.identity);
        BatAI batAI = batInstance.GetComponent<BatAI>();
        // Passing this object lets the bat destroy itself and its warning if the vampire is
        // destroyed mid-flight.
        batAI.Initialize(this.gameObject);

        if (enemyHealth.isChilled)
        {
            // Speed is scaled after Initialize but before the bat's Start, so a chilled vampire's
            // bat flies at 60 percent.
            batAI.moveSpeed *= 0.6f;
            StartCoroutine(batAI.SpawnChill());
        }

        // This polls each frame; Unity's null comparison turns true once the bat destroys itself.
        while (batInstance != null)
        {
            yield return null;
        }

        batActive = false;

        spriteRenderer.enabled = true;
        warningSign.SetActive(false);
        healthBar.SetActive(true);
        boxCollider2D.enabled = true;
    }

    public void AddTime(float time)
    {
        addingTime = true;
        batTimer += time;
    }

    void ResetBatTimer()
    {
        batTimer = Random.Range(6f, 9f);
    }
    #endregion
}
