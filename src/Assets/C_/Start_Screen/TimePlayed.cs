/*
 * Shows the stored play time every frame as whole minutes and seconds.
 */
using TMPro;
using UnityEngine;

public class TimePlayed : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text;
    
    private void Update()
    {
        // Rounding happens first, so 125.6 seconds becomes 126 and shows as "2m 6s".
        int totalSeconds = Mathf.RoundToInt(RoomManager.timePlayed);
        int minutes = totalSeconds / 60;
        int seconds = totalSeconds % 60;
        
        text.text = $"Time Played: {minutes}m {seconds}s";
    }
}
