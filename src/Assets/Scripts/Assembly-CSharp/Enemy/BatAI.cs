/*
 * A bat projectile spawned by a vampire flies from its spawn point to where the player stood at
 * Start, with a warning object marking that spot. It then turns faded and harmless, flies back,
 * and destroys itself on arrival. Nothing moves until Initialize links it to its parent, and it
 * removes itself and its warning if that parent is destroyed.
 */
using UnityEngine;
using System.Collections;

public class BatAI : MonoBehaviour
{
    [SerializeField] private GameObject warning;
    [SerializeField] private BatDamage batDamage;
    [SerializeField] private SpriteRenderer spriteRenderer;
    [SerializeField] private GameObject chillIcon;

    private GameObject warningInstance;
    public bool returning;
    private Vector2 startPosition;
    private Vector2 targetPosition;
    public float moveSpeed;
    private GameObject player, vampire;

    bool initialized;

    void Start()
    {
        player = GameObject.Find("Cyrus");
        startPosition = new Vector2(transform.position.x, transform.position.y);
        // The target is captured once, so the bat dives at the player's position at spawn time
        // rather than tracking them.
        targetPosition = new Vector2(player.transform.position.x, player.transform.position.y);
        warningInstance = Instantiate(warning, targetPosition, Quaternion.identity);
    }

    public void Initialize(GameObject vampireParent)
    {
        initialized = true;
        vampire = vampireParent;
    }

    void Update()
    {
        // VampireAI calls Initialize right after Instantiate, which is before this Update first
        // runs.
        if (!initialized) return;

        if (vampire == null)
        {
            Destroy(warningInstance);
            Destroy(gameObject);
        }

        if (!returning)
        {
            transform.position = Vector3.MoveTowards(transform.position, targetPosition, moveSpeed * Time.deltaTime);

            if (Vector3.Distance(transform.position, targetPosition) < 0.1f)
            {
                Destroy(warningInstance);
                returning = true;
            }
        }
        else
        {
            // This is reapplied every frame while returning; the translucent tint and disabled
            // hitbox mark the bat as unable to hurt on the way back.
            spriteRenderer.color = new Color32(188, 188, 188, 150);
            batDamage.hitbox.enabled = false;
            transform.position = Vector3.MoveTowards(transform.position, startPosition, moveSpeed * Time.deltaTime);

            if (Vector3.Distance(transform.position, startPosition) < 0.1f)
            {
                Destroy(this.gameObject);
            }
        }
    }

    public IEnumerator SpawnChill()
    {
        Instantiate(chillIcon, transform.position + new Vector3(0f, 0.4f, 0f), Quaternion.identity, transform);

        yield return new WaitForSeconds(1f);
    }
}
