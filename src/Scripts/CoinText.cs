/*
 * Each frame shows the shared coin total rounded to whole numbers.
 */
using UnityEngine;
using TMPro;

public class CoinText : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI coinText;

    void Update()
    {
        coinText.text = CoinManager.coins.ToString("F0");
    }
}
