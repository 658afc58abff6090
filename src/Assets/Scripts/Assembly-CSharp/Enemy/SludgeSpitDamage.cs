/*
 * Drives a spit projectile that aims once at the object named Cyrus, flies straight at spitSpeed,
 * and carries a child line rotated along its path. Kill destroys the line and the projectile when
 * it hits the player (after dealing damage) or a wall, after five seconds, or once its creator is
 * destroyed.
 */
using UnityEngine;
using System.Collections;

public class SludgeSpitDamage : MonoBehaviour
{
    #region Setup
    private GameObject player;
    private Rigidbody2D rb;
    [SerializeField] private GameObject linePrefab;
    private GameObject line;
    private GameObject creator;

    public float damage;
    public float spitSpeed;

    void Start()
    {
        player = GameObject.Find("Cyrus");
        rb = GetComponent<Rigidbody2D>();
        Vector2 direction = (player.transform.position - transform.position).normalized;
        rb.linearVelocity = direction * spitSpeed;

        line = Instantiate(linePrefab, transform.position, Quaternion.identity, transform);
        Vector2 dir = rb.linearVelocity.normalized;
        // Atan2 turns the flight direction into degrees. For example, a velocity of (0,1) gives
        // 90, so the line points along the flight.
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        line.transform.rotation = Quaternion.Euler(0f, 0f, angle);

        StartCoroutine(DeathTimer());
    }
    #endregion

    #region Damage Code
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            other.GetComponent<PlayerHealth>().TakeDamage(damage);
            Kill();
        }

        if (other.CompareTag("Wall"))
        {
            Kill();
        }
    }
    #endregion

    #region Death Code
    private IEnumerator DeathTimer()
    {
        yield return new WaitForSeconds(5f);
        Kill();
    }

    void Kill()
    {
        Destroy(line);
        Destroy(this.gameObject);
    }

    public void SetCreator(GameObject slime)
    {
        creator = slime;
    }

    void Update()
    {
        // Until SetCreator is called, creator is null. The projectile is therefore killed on its
        // first Update unless the spawner sets the creator straight after instantiating it.
        if (creator == null)
        {
            Kill();
        }
    }
    #endregion
}
