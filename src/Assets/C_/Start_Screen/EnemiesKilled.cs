using TMPro;
using UnityEngine;

public class EnemiesKilled : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text;
    
    private void Update()
    {
        text.text = $"Enemies Killed: {RoomManager.enemiesKilled}";
    }
}
