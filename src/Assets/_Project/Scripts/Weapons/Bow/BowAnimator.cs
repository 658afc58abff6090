/*
 * Aims a bow each frame, at most sixty times per second, either toward the mouse or toward the
 * nearest visible enemy in the public enemies list. It stores the result in the public direction
 * field. PlayAnimation starts the draw from idle and launches SpawnArrow. After a delay,
 * SpawnArrow creates an arrow half a unit along direction and passes it this animator and the
 * weapon stats. The object named Cyrus supplies facing through the sign of its x scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BowAnimator : MonoBehaviour, IWeapon
{
    public Animator animator;
    [SerializeField] private GameObject arrow;
    [SerializeField] private WeaponStatsGenerator weaponStatsGenerator;

    private Transform cyrus;
    public Vector3 direction;
    public List<GameObject> enemies;
    
    private Camera cam;  
    
    public void PlayAnimation()
    {
        // Only starts from the idle state, so presses during a draw neither restart it nor start a
        // second spawn coroutine.
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("BowIdle"))
        {
            animator.CrossFade("BowDraw", 0f);
            StartCoroutine(SpawnArrow());
        }
    }

    private IEnumerator SpawnArrow()
    {
        // Direction is read after this wait, so the arrow uses the aim at release time, not at the
        // press.
        yield return new WaitForSeconds(0.34f);
        
        // Spawn Arrow projectile slightly out from the bow
        GameObject newArrow = Instantiate(arrow, transform.position + direction * 0.5f, Quaternion.identity);
        
        // Give the arrow all neccesary information
        newArrow.GetComponent<Arrow>().Initialize(this, weaponStatsGenerator);
    }

    void Start()
    {
        // The Cyrus transform's x scale is later used to tell facing left from facing right.
        cyrus = GameObject.Find("Cyrus").transform;
        cam = Camera.main;
    }
    
    // How quickly the arrow matches the direction when firing
    private float aimUpdateInterval = 1f / 60f;
    private float nextAimUpdate = 0f;

    void Update()
    {
	    // While timeScale is 0, aim and direction stay frozen.
	    if (Time.timeScale == 0) 
		    return;
	    
        // If aiming should be done in real time
        if (Time.time >= nextAimUpdate)
        {
            // Scheduling from the current time means a long frame delays the next update by a full
            // interval rather than queuing catch-ups.
            nextAimUpdate = Time.time + aimUpdateInterval;
        }
        else
        {
            return;
        }
        
        // 1 = controller; 0 = mouse/keyboard; defaults to mouse/keyboard
        if (PlayerPrefs.GetInt("MouseDisabled") == 0)
        {
            // Direction towards mouse
            {
                Vector3 mouseWorld = cam.ScreenToWorldPoint(Input.mousePosition);
                // ScreenToWorldPoint keeps the camera's z, so it is zeroed to keep the direction
                // in the 2D plane.
                mouseWorld.z = 0;

                direction = (mouseWorld - transform.position).normalized;
                
                var angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

                // Any x scale below 1, such as -1 when flipped, adds 180 degrees so the flipped
                // parent does not point the bow backwards.
                if (cyrus.localScale.x < 1)
                {
                    angle += 180f;
                }

                Quaternion targetRotation = Quaternion.Euler(0f, 0f, angle);

                // Rotation is only written when it differs by more than 0.1 degrees.
                if (Quaternion.Angle(transform.rotation, targetRotation) > 0.1f)
                {
                    transform.rotation = targetRotation;
                }
            }
        }
        else
        {
            // Direction towards nearest enemy
            {
                GameObject nearestEnemy = null;
                float distanceNearest = float.MaxValue;
                Vector3 targetPosition = Vector3.zero;

                foreach (GameObject enemy in enemies)
                {
                    if (enemy == null)
                        continue;

                    // Hidden enemies
                    if (enemy.TryGetComponent<SpriteRenderer>(out var sr) && !sr.enabled)
                        continue;

                    Vector3 enemyPos = enemy.transform.position;

                    // When a BoxCollider2D exists, its bounds center is aimed at instead of the
                    // transform pivot.
                    BoxCollider2D col = enemy.GetComponent<BoxCollider2D>();
                    if (col != null)
                    {
                        Bounds bounds = col.bounds;
                        enemyPos = bounds.center;
                    }

                    // Squared distances keep the same order as real distances, so no square root
                    // is needed.
                    float sqrDist = (enemyPos - transform.position).sqrMagnitude;

                    if (sqrDist < distanceNearest)
                    {
                        distanceNearest = sqrDist;
                        nearestEnemy = enemy;
                        targetPosition = enemyPos;
                    }
                }

                if (nearestEnemy == null)
                {
                    // Fire straight when no enemies are found
                    direction = new Vector3(Mathf.Sign(cyrus.localScale.x), 0f, 0f);

                    transform.rotation = Quaternion.Euler(0f, 0f, 0f);

                    return;
                }

                direction = (targetPosition - transform.position).normalized;

                float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

                if (cyrus.localScale.x < 1)
                {
                    angle += 180f;
                }

                Quaternion finalRotation = Quaternion.Euler(0f, 0f, angle);

                if (Quaternion.Angle(transform.rotation, finalRotation) > 0.1f)
                {
                    transform.rotation = finalRotation;
                }
            }
        }
    }
}
