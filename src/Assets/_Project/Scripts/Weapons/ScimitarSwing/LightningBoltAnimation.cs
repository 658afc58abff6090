/*
 * Homing bolt: Initialize sets its target, damage and countdown, then each frame it steers toward
 * the target and faces its velocity. It destroys itself when the countdown ends, when the target
 * is gone, or on touching that target.
 */
using UnityEngine;

public class LightningBoltAnimation : MonoBehaviour
{
   [SerializeField] private Rigidbody2D rb;
   [SerializeField] private GameObject lightningHit;
   private GameObject targetEnemy;
   public float speed;
   public float lifetime;
   private float timer;
   private float damage;

   public void Initialize(GameObject enemy, float Damage)
   {
      targetEnemy = enemy;
      // Copies lifetime at this moment; without Initialize the timer stays zero and the bolt is
      // destroyed on its first frame.
      timer = lifetime;
      damage = Damage;
   }

   void Update()
   {
      timer -= Time.deltaTime;
      if (timer <= 0f)
      {
         Destroy(gameObject);
         return;
      }
      
      // Unity's null check, so a destroyed enemy also ends the bolt.
      if (targetEnemy == null)
      {
         Destroy(gameObject);
         return;
      }

        Vector2 dir = (targetEnemy.transform.position - transform.position).normalized;
        rb.linearVelocity = dir * speed;

        if (rb.linearVelocity != Vector2.zero)
        {
            float angle = Mathf.Atan2(rb.linearVelocity.y, rb.linearVelocity.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.Euler(0f, 0f, angle);
        }
   }
   
   void OnTriggerEnter2D(Collider2D other)
   {
       // Colliders other than the chosen target are passed through without effect.
       if (other.gameObject == targetEnemy)
       {
           if (other.TryGetComponent(out EnemyHealth enemy))
           {
               Instantiate(lightningHit, other.transform.position, Quaternion.identity);
               enemy.TakeDamage(damage, new Color32(73, 255, 255, 255));
           }
           
           Destroy(gameObject);
       }
   }
}
