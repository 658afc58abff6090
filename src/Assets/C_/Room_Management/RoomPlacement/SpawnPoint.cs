using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
    public GameObject ghostRoom;
    private RoomManager roomManager;
    public bool isOccupied;
    
    //Adds SpawnPoint to list in RoomManager that starts off the dungeon
    private void Start()
    {
        roomManager = GameObject.Find("RoomManager").GetComponent<RoomManager>();
        roomManager.spawnPoints.Add(gameObject);
    }

    //Spawns or Destroys this SpawnPoint
    public void CheckAndSpawn(bool filterType)
    {
        if (isOccupied)
        {
            Destroy(gameObject);
            roomManager.activeRoomPlacement = false;
            return;
        }
        
        GameObject room = Instantiate(ghostRoom, transform.position, Quaternion.identity);
        room.GetComponent<GhostRoom>().filterType = filterType;
        Destroy(gameObject);
    }

    //Checks if when ghosts rooms are spawning if they'd overlap; if they do, destroy the SpawnPoint
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("RoomBoundaries"))
        {
            isOccupied = true;
        }
    }
}
