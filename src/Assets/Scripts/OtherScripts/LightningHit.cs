/*
 * Removes its GameObject half a second after Start, so each instance lasts a fixed time.
 */
using UnityEngine;
using System.Collections;

public class LightningHit : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(Duration());
    }

    private IEnumerator Duration()
    {
        yield return new WaitForSeconds(0.5f);

        Destroy(gameObject);
    }
}
