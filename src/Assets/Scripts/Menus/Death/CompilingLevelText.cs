/*
 * Animates a label through one to three trailing dots, one step per phaseInterval of unscaled
 * time, so it still advances when Time.timeScale is zero.
 */
using TMPro;
using UnityEngine;

public class CompilingLevelText : MonoBehaviour
{
    //Variables
    [SerializeField] TextMeshProUGUI textComponent;
    float timer;
    public float phaseInterval;
    int phase = 1;
    
    //OnEnable Called When Instantiated
    void OnEnable()
    {
        timer = 0f;
        textComponent.text = "Compiling Level.";
        phase = 1;
    }

    //Updates Text
    void Update()
    {
        timer += Time.unscaledDeltaTime; 
        if (timer >= phaseInterval)
        {
            textComponent.text = "Compiling Level" + new string('.', phase);
            // Cycles 1, 2, 3, 1, so the first tick after enabling writes one dot again.
            phase = (phase % 3) + 1; 
            timer = 0f;
        }
    }
}
