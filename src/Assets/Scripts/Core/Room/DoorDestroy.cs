using UnityEngine;

public class DoorDestroy : MonoBehaviour
{
    //Variables
    private RoomManager roomManager;

    //Start Is Called Before Instantiation
    void Start()
    {
        roomManager = GameObject.Find("RoomManager").GetComponent<RoomManager>();
    }

    //Destroys Door Triggers
    void Update()
    {
        if (!roomManager.placingRooms)
        {
            Destroy(gameObject);
        }
    }
}
