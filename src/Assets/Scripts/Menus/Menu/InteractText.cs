/*
 * Shows a pick-up prompt while the player stays in this trigger and the object has the expected
 * child count, and hides it on exit.
 */
using UnityEngine;

public class InteractText : MonoBehaviour
{
    //Variables
    [SerializeField] GameObject pickUpText;
    public int childCountWhenActive; 
    
    //Attempts To Display Pick Up Text
    void OnTriggerStay2D(Collider2D other)
    {
        // Any other case hides the prompt, including a non-player collider staying inside, which
        // can hide it while the player is present.
        if (other.CompareTag("Player") && transform.childCount == childCountWhenActive)
        {
            if (pickUpText != null)
            {
                pickUpText.SetActive(true);
                return;
            }
        }
        else if (pickUpText != null)
            pickUpText.SetActive(false);
    }

    //Deactivates Text On Exit Trigger
    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player") && pickUpText != null)
        {
            pickUpText.SetActive(false);
        }
    }
}
