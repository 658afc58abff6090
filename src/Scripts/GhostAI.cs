/*
 * Drives a chasing enemy that stays invisible until AttackTime is started as a coroutine. Start
 * hides the sprite and finds the player and the warning UI, so it must run first. Each frame the
 * loop steers toward the player, faces it, stops within 0.25 units, adds a bobbing offset and
 * raises the speed.
 */
using UnityEngine;

public class GhostAI : MonoBehaviour
{
    [Header("------References-------")]
    [SerializeField] SpriteRenderer spriteRenderer;
    [SerializeField] Rigidbody2D rb;
    GameObject ghostWarning;
    [SerializeField] GameObject ghostIcon;

    [Header("------Values-------")]
    public float moveSpeed;

    public float floatAmplitude = 0.5f;
    public float floatFrequency = 2.0f;
    
    Transform player;
    float time;
    float speedTime;

    private void Start()
    {
        spriteRenderer.enabled = false;
        
        player = GameObject.Find("Cyrus").transform;
        ghostWarning = GameObject.Find("GameCamera").transform.Find("Canvas/GhostWarning").gameObject;
    }

    public System.Collections.IEnumerator AttackTime()
    {
        ghostWarning.SetActive(true);
        ghostWarning.GetComponent<GhostWarning>().BeginAnimation();
        ghostIcon.SetActive(true);
        spriteRenderer.enabled = true;

        while (true)
        {
            time += Time.deltaTime * floatFrequency;

            // The loop ends for good once the player or the body is gone.
            if (player == null || rb == null)
                yield break;

            Vector2 direction = ((Vector2)player.position - rb.position).normalized;
            bool facingRight = player.position.x > transform.position.x;
            transform.localScale = new Vector3(facingRight ? 1 : -1, transform.localScale.y, transform.localScale.z);

            //Stop from Colliding into cyrus
            if (Vector2.Distance(player.position, transform.position) > 0.25f)
            {
                rb.linearVelocity = direction * moveSpeed;
            }
            else
            {
                rb.linearVelocity = Vector2.zero;
            }

            // Sine wave floating (the change since last frame, as the body keeps the last offset)
            float offsetY = (Mathf.Sin(time) - Mathf.Sin(time - Time.deltaTime * floatFrequency)) * floatAmplitude;
            transform.position = new Vector3(transform.position.x, rb.position.y + offsetY, transform.position.z);
            
            speedTime += Time.deltaTime;
            // Speed starts at 2 and rises by 0.067 per second, reaching about 4 after 30 seconds
            // and the cap of 9 after about 104 seconds. The first frame still uses the inspector
            // value.
            moveSpeed = Mathf.Min(9f, 0.067f * speedTime + 2);
            yield return null;
        }
    }
}
