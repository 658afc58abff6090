/*
 * Fades an evade text popup and a linked sprite together over one second, then destroys the popup.
 * Start begins the fade, and TurnCyrus can flip the sprite by setting its x scale to -1.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EvadePopup : MonoBehaviour
{
    TextMeshPro damageText;
    [SerializeField] SpriteRenderer cyrus;
    private readonly float duration = 1f;

    void Start()
    {
        damageText = GetComponent<TextMeshPro>();
        StartCoroutine(Duration());
    }

    public void TurnCyrus()
    {
        cyrus.gameObject.transform.localScale = new Vector3(-1,
            cyrus.gameObject.transform.localScale.y, cyrus.gameObject.transform.localScale.z);
    }

    private IEnumerator Duration()
    {
        float fadeTime = 0f;
        while (fadeTime < duration)
        {
            fadeTime += Time.deltaTime; // Update time

            // Alpha starts at 0.8, not fully opaque, and reaches 0 at one second, so at 0.5 s it
            // is 0.4.
            float alpha = Mathf.Lerp(0.8f, 0f, fadeTime / duration); //lerp
            damageText.color = new Color(damageText.color.r, damageText.color.g, damageText.color.b, alpha);
            cyrus.color = new Color(cyrus.color.r, cyrus.color.g, cyrus.color.b, alpha);
                
            yield return null;
        }
        
        Destroy(gameObject); //destroy text
    }
}
