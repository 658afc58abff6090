using UnityEngine;

/// <summary>
/// A projectile fired by the bow. It flies in a fixed direction, and its damage falls off with
/// flight time.
/// </summary>
public class Arrow : MonoBehaviour
{
    [SerializeField] private WeaponDamage weaponDamage;
    private WeaponDamage bowDamage;
    private bool empowered = false;
    private BowAnimator bowAnimator;
    [SerializeField] private float speed;
    private Vector3 direction;
    private float initialDamage;
    private float startTime;

    // Called by the BowAnimator to set up arrow.
    // Passes itself and infomation stored in the BowAnimator.
    public void Initialize(BowAnimator BowAnimator, WeaponStatsGenerator weaponStatsGenerator)
    {
        // The stats generator is assigned before weaponDamage.Initialize() runs on it, so this
        // order must be kept.
        weaponDamage.weaponStatsGenerator = weaponStatsGenerator;
        weaponDamage.Initialize();
        
        // Set reference to bowAnimator
        bowAnimator = BowAnimator;
        bowDamage = bowAnimator.GetComponent<WeaponDamage>();
        
        // Set direction to be the direction the bow is pointing towards (normalized)
            direction = (Vector2)bowAnimator.direction.normalized;
            
            // A zero direction would give no meaningful angle, so the arrow keeps its spawn
            // rotation in that case.
            if (direction != Vector3.zero)
            {
                float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                transform.rotation = Quaternion.Euler(0f, 0f, angle);
            }
            
            /// Empowered attack information
            
            // Set neccesary information before visual empowered is set to true
           if (bowDamage.empowered)
           {
               weaponDamage.empowered = true;
               empowered = true;
           } 
    }
    
    private void Update()
    {
        // Set arrowEmpowered false upon transition to empowered
            if (weaponDamage.empowered == true && !empowered)
            {
                bowDamage.empowered = true;
                weaponDamage.empowered = false;
            }
        // Set arrowEmpowered true upon transition to empowered
            if (weaponDamage.empowered == false && empowered)
            {
                bowDamage.empowered = false;
                empowered = false;
            }
            
        // Move arrow
            // Quickly moves towards set direction over time
        transform.position += speed * Time.deltaTime * direction;
	    
	    /// Change dynamic damage
        
	    if (weaponDamage != null)
	    {
		    // Damage stays full for the first 0.1 s, then drops linearly to 15% over the next 0.5
		    // s. At 0.35 s, t = 0.5 and the multiplier is 0.575. From 0.6 s on it stays at 0.15.
		    float elapsed = Time.time - startTime;

		    if (elapsed < 0.1f)
		    {
			    weaponDamage.Damage = initialDamage;
		    }
		    else
		    {
			    float t = Mathf.Clamp01((elapsed - 0.1f) / 0.5f);
			    float multiplier = Mathf.Lerp(1f, 0.15f, t);
			    weaponDamage.Damage = initialDamage * multiplier;
		    }
	    }
    }
    
    private void OnTriggerStay2D(Collider2D collider)
    {
        // Uses Stay rather than Enter, so an arrow spawned already overlapping a wall is still
        // removed.
        if (collider.gameObject.layer == LayerMask.NameToLayer("Walls"))
        {
            Destroy(gameObject);
        }
    }
    
    private void Start()
    {
        // Store how much damage arrow initially does
	    initialDamage = weaponDamage.Damage;
	    // Start runs after Initialize in the spawn frame, so initialDamage captures the damage
	    // that Initialize set up.
	    startTime = Time.time;
	    
        // Destroy after 5 seconds
        Destroy(gameObject, 5f);
    }
}
