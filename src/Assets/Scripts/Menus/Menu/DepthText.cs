/*
 * Shows the prefix and RoomManager.currentDepth as "prefix: depth", set once each time the object
 * is enabled.
 */
using TMPro;
using UnityEngine;

public class DepthText : MonoBehaviour
{
    //Variables;
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private string startingString;

    //OnEnable Called In Instantiation
    void OnEnable()
    {
        text.text = string.Format("{0}: {1}", startingString, RoomManager.currentDepth);
    }
}
