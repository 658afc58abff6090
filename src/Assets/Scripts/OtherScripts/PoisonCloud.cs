/*
 * Destroys itself three seconds after Start; while present, any collider entering its trigger that
 * has EnemyHealth gets the "poison" effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoisonCloud : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(Duration());
    }

    private IEnumerator Duration()
    {
        yield return new WaitForSeconds(3f);

        Destroy(gameObject);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // This runs on entry only, so an enemy staying inside is poisoned once for each time it
        // enters.
        if(other.TryGetComponent<EnemyHealth>(out EnemyHealth enemyHealth))
        {
            enemyHealth.ApplyEffects(new List<string>{"poison"});
        }
    }
}
