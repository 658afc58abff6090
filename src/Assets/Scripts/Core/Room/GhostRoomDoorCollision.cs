using UnityEngine;

public class GhostRoomDoorCollision : MonoBehaviour
{
    //Variables
    [SerializeField] private int direction;
    [SerializeField] private GhostRoom ghostRoom;

    //Checks If Any Doors Or Occupied Room Exist At The Ghost Room
    void Start()
    {
        //Creates Collider Circle At Gameobject
        Collider2D[] hit = Physics2D.OverlapCircleAll(transform.position, 0.1f); 
        bool hasDoor = false;
        bool occupied = false;

        //Goes Through Colliders That Were Hit
        foreach (var collider in hit)
        {
            if (collider.CompareTag("Door"))
                hasDoor = true;
            else if (collider.CompareTag("RoomBoundaries"))
                occupied = true;

            if (hasDoor && occupied)
                break;
        }

        //Sets In Ghost Room
        if (hasDoor != false)
            ghostRoom.neighborsWithDoors[direction] = true;

        if (occupied != false)
            ghostRoom.neighborsOccupied[direction] = true;

        //Checks All Collisions
        ghostRoom.collisionsChecked[direction] = true;
        ghostRoom.CheckCollisions();
    }
}
