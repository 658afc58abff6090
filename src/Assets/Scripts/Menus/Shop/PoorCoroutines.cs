/*
 * Shows this object's TextMeshPro message at full opacity, holds it for half a second, fades it
 * out over another half second, then hides the object. A sound plays on every call.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class PoorCoroutines : MonoBehaviour
{
    //Variables
    private Coroutine poorTextCoroutine;
    public AudioClip poor;
    
    //Coroutine For Showing And Hiding Text
    public void NotEnoughMoney()
    {
        // Stopping the running coroutine first makes a repeated call restart the hold and fade
        // from full opacity, so two fades never fight over alpha.
        if (poorTextCoroutine != null)
            StopCoroutine(poorTextCoroutine);

        poorTextCoroutine = StartCoroutine(ShowPoorText());
        MusicManager.PlaySFX(poor, 1f, 1.05f);
    }

    //Actual Coroutine Running
    IEnumerator ShowPoorText()
    {
        TextMeshProUGUI tmp = GetComponent<TextMeshProUGUI>();
        gameObject.SetActive(true);
        tmp.alpha = 1f;
        yield return new WaitForSecondsRealtime(0.5f);
        float duration = 0.5f;
        float elapsed = 0f;
        while (elapsed < duration)
        {
            // Real time is used for both the hold and the fade, so the text still fades while
            // Time.timeScale is 0.
            elapsed += Time.unscaledDeltaTime;
            tmp.alpha = Mathf.Lerp(1f, 0f, elapsed / duration);
            yield return null;
        }
        tmp.alpha = 0f;
        tmp.text = "Not enough coins";
        gameObject.SetActive(false);
    }
}
