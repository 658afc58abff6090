/*
 * Scatters a dropped coin along a short random arc, then pulls it toward the player and adds its
 * value to the shared coin total on pickup. Initialize starts the scatter coroutine. The coin's
 * value stays zero until that coroutine ends, which keeps Update idle while the coin is still
 * flying out.
 */
using UnityEngine;
using System.Collections;

public class Coin : MonoBehaviour
{
    Rigidbody2D rb;
    GameObject player;
    float value;
    bool lockedOntoPlayer = false;

    [Header("---------- Movement Settings ----------")]
    public float speed;
    [SerializeField] private float peakHeight;
    
    [Header("--- Audio ---")]
    public AudioClip coin;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        player = GameObject.Find("Cyrus");
    }

    public void Initialize(float Value)
    {
        StartCoroutine(MoveCoinToDeathPos(Value));
    }

    private IEnumerator MoveCoinToDeathPos(float Value)
    {
        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        
        //Randomly deciding starting direction
        float xFactor = Random.value < 0.5f ? -1f : 1f;
        //Random load out distance
        float loadOutDistanceHorizontal = Random.Range(0.2f, 0.8f);
        float loadOutDistanceVertical = Random.Range(0.2f, 0.4f);
        //final movement
        float FinalPositionX = transform.position.x + xFactor * loadOutDistanceHorizontal;
        float FinalPositionY = transform.position.y + xFactor * loadOutDistanceVertical;
        
        //Basic movement
        float duration = 0.5f;
        float elapsedTime = 0f;
        Vector2 startPos = transform.position;
        Vector2 targetPos = new Vector2(FinalPositionX, FinalPositionY);

        while (elapsedTime < duration)
        {
            float t = elapsedTime / duration;

            float newX = Mathf.Lerp(startPos.x, targetPos.x, t);
            // The sine arc is 0 at both ends and peakHeight at the midpoint, for example
            // elapsedTime 0.25 of 0.5 gives t 0.5 and the full peakHeight lift above the straight
            // path.
            float arc = Mathf.Sin(t * Mathf.PI) * peakHeight;
            float newY = Mathf.Lerp(startPos.y, targetPos.y, t) + arc;

            rb.MovePosition(new Vector2(newX, newY));

            elapsedTime += Time.deltaTime;
            yield return null;
        }

        // The loop exits with t just below 1, so the coin is snapped onto the exact target.
        rb.MovePosition(targetPos);
        // Value is set only here, with a ±5% jitter, so 10 becomes somewhere between 9.5 and 10.5.
        // A nonzero value is what lets Update start attracting the coin.
        value = Value * (1f + Random.Range(-0.05f, 0.05f));
    }

    void Update()
    {
        if (value == 0) return;
        
        float distance = Vector2.Distance(player.transform.position, transform.position);

        // Once the player comes within 3.5 units, the coin stays locked on even if the player
        // moves away again.
        if (lockedOntoPlayer)
        {
            if (distance < 0.2f)
            {
                MusicManager.PlaySFX(coin, 0.5f, 1f); //Play SFX
                
                CoinManager.coins += value;
                Destroy(gameObject);
            }
            Vector2 direction = speed * (player.transform.position - transform.position).normalized;

            float lerpSpeed = 5f;
            // Velocity is blended toward the target by 5 times the frame time rather than set
            // directly, so the coin curves in smoothly.
            rb.linearVelocity = Vector2.Lerp(rb.linearVelocity, direction, lerpSpeed * Time.deltaTime);
        }
        else if(distance < 3.5f)
            lockedOntoPlayer = true;
    }
}
