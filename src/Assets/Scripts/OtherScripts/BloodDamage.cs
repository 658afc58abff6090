/*
 * Removes its GameObject one second after Start, so each instance lasts a fixed time.
 */
using UnityEngine;
using System.Collections;

public class BloodDamage : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(Duration());
    }

    private IEnumerator Duration()
    {
        yield return new WaitForSeconds(1f);

        Destroy(gameObject);
    }
}
