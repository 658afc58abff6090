using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DamagePopup : MonoBehaviour
{
    public TextMeshPro damageText; // Reference Text
    public float duration = 1f; // Duration
    public float growDuration = 0.2f; // How long size of text increases
    public float moveDistance = 1f; // How far text moves
    private float currentTime;
    private float sizeIncreaseTime;
    private Vector3 startPosition;

    void Start()
    {
        startPosition = transform.position; // Store the initial position
    }

    void Update()
    {
        if (currentTime < duration)
        {
            currentTime += Time.deltaTime; // Update time
            transform.position = startPosition + Vector3.up * Mathf.Lerp(0, moveDistance, currentTime / duration); //lerp 
        }
    }
    
    public void StartPopup(int size)
    {
        StartCoroutine(GrowAndMove(size));
    }
    
    private IEnumerator GrowAndMove(int size)
    {
        damageText.fontSize = 1;
        
        while (sizeIncreaseTime < growDuration)
        {
            sizeIncreaseTime += Time.deltaTime; // Increment time spent growing

            int lerpValue =
                (int)Mathf.Lerp(1, size, sizeIncreaseTime / growDuration); // Lerp values
            damageText.fontSize = lerpValue; 
            
            yield return null; 
        }
        
        float fadeTime = 0f; // Time for fade
        while (fadeTime < duration)
        {
            fadeTime += Time.deltaTime; // Update time

            float alpha = Mathf.Lerp(1f, 0f, fadeTime / duration); //lerp
            damageText.color = new Color(damageText.color.r, damageText.color.g, damageText.color.b, alpha);

            yield return null;
        }
        Destroy(gameObject); //destory text
    }
}
