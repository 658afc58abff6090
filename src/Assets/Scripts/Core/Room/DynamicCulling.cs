/*
 * Shows or hides each listed room by comparing its distance from the camera transform with
 * cullingDistance whenever CullRooms is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class DynamicCulling : MonoBehaviour
{
    public float cullingDistance = 30f;
    public List<GameObject> allRooms = new List<GameObject>();
    [SerializeField] private Transform cameraObject;

    public void CullRooms()
    {
        foreach (GameObject room in allRooms)
        {
            if (room != null)
            {
                float distance = Vector3.Distance(cameraObject.position, room.transform.position);
                // A room exactly at the culling distance stays active, and null entries are
                // skipped rather than removed.
                bool isActive = distance <= cullingDistance;
                
                //Enables / Disables Room If In Proper Distance
                room.SetActive(isActive);
            }
        }
    }
}
