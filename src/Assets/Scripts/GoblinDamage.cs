using UnityEngine;
using System.Collections;

/// <summary>
/// Encapsulates the spear-throwing animation and damage. Damages player on trigger while the spear is thrown.
/// </summary>
public class GoblinDamage : MonoBehaviour
{
    private Transform player;
    [SerializeField] private GoblinAI goblinAI;
    /// <summary>Flat damage this spear deals to the player.</summary>
    public float damage;
    private bool spearThrown = false;

    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.Find("Cyrus").transform;
    }

    public void Throw(float duration)
    {
        Vector2 startPos = transform.position;
        Vector2 endPos = player.position;

        StartCoroutine(ChargeUpAndThrow(startPos, endPos, 0.5f, duration, 2f));
    }

    private IEnumerator ChargeUpAndThrow(Vector2 start, Vector2 target, float chargeDuration, float throwDuration, float amplitude)
    {
        // Capture the goblin's position and the spear's offset relative to it.
        Vector2 goblinPos = goblinAI.transform.position;
        Vector2 localOffset = (Vector2)transform.position - goblinPos;

        // Charging phase: spear stays near the goblin and rotates toward the target.
        float elapsedCharge = 0f;
        while (elapsedCharge < chargeDuration)
        {
            elapsedCharge += Time.deltaTime;
            float t = Mathf.Clamp01(elapsedCharge / chargeDuration);

            // Glide opposite the direction toward the target by up to 0.25 units.
            Vector2 towardDir = (target - start).normalized;
            float dragDistance = -0.25f;  // Negative to move away from the target
            Vector2 currentGoblinPos = goblinAI.transform.position;
            Vector2 drag = dragDistance * t * towardDir;
            Vector2 newPos = currentGoblinPos + localOffset + drag;

            // Compute a tangent based on the arc formula.
            // For simplicity, use the straight-line direction plus a small arc offset.
            float t2 = 0.01f; // a small change in t for computing the derivative.
            Vector2 straight1 = Vector2.Lerp(start, target, t2);
            float arcOffset1 = Mathf.Sin(t2 * Mathf.PI) * amplitude;
            Vector2 pos1 = new Vector2(straight1.x, straight1.y + arcOffset1);
            Vector2 dir = pos1 - start;
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            transform.SetPositionAndRotation(newPos, Quaternion.Euler(0, 0, angle - 90));

            yield return null;
        }

        yield return new WaitForSeconds(0.25f);

        // Transition: Start the throw phase.
        Vector2 throwStart = transform.position;  // current position after charging
        Vector2 throwTarget = player.position;    // target (recalculate as needed)
        yield return StartCoroutine(ThrowWeaponArc(throwStart, throwTarget, throwDuration, amplitude));
    }


    private IEnumerator ThrowWeaponArc(Vector2 start, Vector2 target, float duration, float amplitude)
    {
        spearThrown = true;
        gameObject.transform.parent = null;
        float elapsed = 0f;

        // Loop while the spear is still moving toward the target.
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float t = Mathf.Clamp01(elapsed / duration);

            // Compute the straight-line interpolation between start and target.
            Vector2 straight = Vector2.Lerp(start, target, t);
            // Compute a sine-based offset for the arc: 0 at start & end, max at midpoint.
            float arcOffset = Mathf.Sin(t * Mathf.PI) * amplitude;
            Vector2 pos = new Vector2(straight.x, straight.y + arcOffset);

            // Compute a position slightly ahead along the path.
            float t2 = Mathf.Clamp01((elapsed + 0.01f) / duration);
            Vector2 straight2 = Vector2.Lerp(start, target, t2);
            float arcOffset2 = Mathf.Sin(t2 * Mathf.PI) * amplitude;
            Vector2 pos2 = new Vector2(straight2.x, straight2.y + arcOffset2);

            // The tangent (velocity direction) is approximated by the difference.
            Vector2 tangent = pos2 - pos;
            // Compute the angle in degrees of the tangent.
            float angle = Mathf.Atan2(tangent.y, tangent.x) * Mathf.Rad2Deg;
            // Add an extra offset so that when angle == 0, the object's nose points perfectly vertically.
            transform.SetPositionAndRotation(pos, Quaternion.Euler(0, 0, angle - 90));

            yield return null;
        }

        // Ensure the object lands at the target position.
        transform.position = target;
        // Set its rotation using the angle computed at the landing point.
        // Recompute the tangent at t = 1:
        float finalT = 1f;
        float finalT2 = finalT - 0.01f;
        Vector2 finalStraight = Vector2.Lerp(start, target, finalT2);
        float finalArcOffset = Mathf.Sin(finalT2 * Mathf.PI) * amplitude;
        Vector2 finalPos1 = new Vector2(finalStraight.x, finalStraight.y + finalArcOffset);
        Vector2 finalTangent = target - finalPos1;
        float finalAngle = Mathf.Atan2(finalTangent.y, finalTangent.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0, 0, finalAngle - 90);

        spearThrown = false;

        if(goblinAI != null)
        {
            StartCoroutine(goblinAI.FindSpear());
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player") && spearThrown)
        {
            other.GetComponent<PlayerHealth>().TakeDamage(damage);
        }
    }
    
    void Update()
    {
        if (goblinAI == null)
        {
            Destroy(gameObject);
        }
    }
}
