/*
 * Fades the attached Light2D from its current intensity to zero over duration seconds; FadeOut is
 * static, so other code can fade any Light2D with it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class LightFade : MonoBehaviour
{
    public float duration;
    void Start()
    {
        Light2D light = GetComponent<Light2D>();
        if(light != null)
        {
            StartCoroutine(FadeOut(light, duration));
        }
    }

    internal static IEnumerator FadeOut(Light2D light, float duration)
    {
        float startIntensity = light.intensity;
        float elapsed = 0f;
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // Lerp clamps its factor, so a last frame past duration still gives 0; a duration of
            // zero or less skips the loop.
            light.intensity = Mathf.Lerp(startIntensity, 0f, (elapsed / duration));
            yield return null;
        }
        light.intensity = 0f; // Ensure it's fully off at the end
    }
}
