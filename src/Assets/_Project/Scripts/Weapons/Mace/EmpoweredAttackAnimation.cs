/*
 * Deals three times the damage of the first WeaponDamage under Cyrus, in a fixed color, to each
 * enemy entering its trigger. It destroys itself once its animator state passes 90 percent
 * normalized time.
 */
using UnityEngine;

public class EmpoweredAttackAnimation : MonoBehaviour
{
    private Animator animator;

    void Start()
    {
        animator = GetComponent<Animator>();
    }
    
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.layer != LayerMask.NameToLayer("Enemy")) { return; }
        
        EnemyHealth enemyHealth = other.GetComponent<EnemyHealth>();
        WeaponDamage weaponDamage = GameObject.Find("Cyrus").GetComponentInChildren<WeaponDamage>();
        enemyHealth.TakeDamage(weaponDamage.Damage * 3, new Color32(219, 171, 14, 255));
    }

    void Update()
    {
        if (animator != null)
        {
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
            {
                Destroy(gameObject);
            }
        }
    }
}
