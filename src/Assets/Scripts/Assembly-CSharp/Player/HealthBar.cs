/*
 * Copies the static player health into the slider every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthBar : MonoBehaviour
{
    public Slider slider;

    void Update()
    {
        slider.value = PlayerHealth.health;
    }
}
