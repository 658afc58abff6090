using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Placeholder at a free grid cell that picks one prefab to fit its neighbours, spawns it in its
/// own place and then destroys itself. The three neighbour arrays and every prefab's
/// RoomData.openings share the same four direction indices.
/// </summary>
public class GhostRoom : MonoBehaviour
{
    //Variables
    public bool[] neighborsOccupied = new bool[4]; //Checks If A Neighbor Is Occupied Or Not
    public bool[] neighborsWithDoors = new bool[4]; //Checks If A Neighbor Is An Entrance
    public bool[] collisionsChecked = new bool[4]; //Checks If A Neighbor Has Been Checked Or Not
    public List<GameObject> validRooms = new List<GameObject>(); //List For Preferrable Rooms
    public bool currentRoomType = true; //Checks "Alignment" Of The Current Room Type
    public bool filterType = true; //Checks For Filter Alignment
    [SerializeField] private GameObject[] Rooms;
    [SerializeField] private GameObject[] EndRooms;
    [SerializeField] private GameObject[] Hallways;
    [SerializeField] private GameObject blockedHallwayFixer;
    private RoomManager roomManager;
    private DynamicCulling dynamicCulling;

    //Start Called In Instantiation
    void Start()
    {
        // Requires a scene object named exactly "RoomManager" that carries both RoomManager and
        // DynamicCulling.
        GameObject roomManagerObject = GameObject.Find("RoomManager");
        roomManager = roomManagerObject.GetComponent<RoomManager>();
        dynamicCulling = roomManagerObject.GetComponent<DynamicCulling>();
    }

    //Checks Collisions
    public void CheckCollisions()
    {
        // Does nothing until all four directions have been checked, so it can be called after each
        // single check.
        if (collisionsChecked[0] && collisionsChecked[1] && collisionsChecked[2] && collisionsChecked[3])
        {
            // Checkerboard by parity: true when x and y are both even or both odd. (2,4) and (3,5)
            // give true, and (2,3) gives false. A non-integer coordinate counts as odd, since 2.5
            // % 2 is 0.5.
            if (transform.position.x % 2 == 0)
                if (transform.position.y % 2 == 0)
                    currentRoomType = true;
                else
                    currentRoomType = false;
            else if (transform.position.y % 2 == 0)
                currentRoomType = false;
            else
                currentRoomType = true;
            BeginFilter();
        }
    }

    //Filter To Sort Room Placemnet
    private void BeginFilter()
    {
        //First Room Case
        if (roomManager.currentRooms == 0)
            StandardFilter(EndRooms);
            
        //Placed Room Case
        else if (currentRoomType && filterType)
            StandardFilter(Rooms);

        //Hallway Case
        else if (!currentRoomType)
            HallwayFilter();
        
        //Ending Room Case
        else
            EndFilter();
    }
    /// <summary>
    /// Two passes. First keep prefabs with an opening toward every neighbour door. Then drop any
    /// whose opening faces an occupied neighbour without a door. If none survive, an end room is
    /// used instead.
    /// </summary>
    private void StandardFilter(GameObject[] list)
    {
        //Checking Rooms
        foreach(GameObject room in list)
        {
            RoomData roomData = room.GetComponent<RoomData>();
            bool roomIsValid = true;
            
            //Checking Openings To Ensure Rooms We Are Connected To Are Valid
            for (int i = 0; i < 4; i++)
            {
                if (neighborsWithDoors[i] && !roomData.openings[i])
                {
                    roomIsValid = false;
                    break;
                }
            }
            if (roomIsValid)
                validRooms.Add(room);
        }
        
        //Filters Valid Rooms Of Neighbors
        for (int i = validRooms.Count - 1; i >= 0; i--)
        {
            // Walks backwards so RemoveAt does not shift entries still to be visited.
            RoomData roomData = validRooms[i].GetComponent<RoomData>();
            bool removeRoom = false;
            
            //Checks For Overlap
            for (int j = 0; j < 4; j++)
            {
                if (roomData.openings[j] && neighborsOccupied[j] && !neighborsWithDoors[j])
                {
                    removeRoom = true;
                    break;
                }
            }
            if (removeRoom)
                validRooms.RemoveAt(i);
        }

        //Room Is Placed Case
        if (validRooms.Count != 0)
        {
            GameObject roomToSpawn = validRooms[Random.Range(0, validRooms.Count)];
            // Counted before placing. Hallways never raise currentRooms, so only rooms count
            // toward dungeonComplexity.
            roomManager.currentRooms++;
            PlaceRooms(roomToSpawn);
        }

        //Room Was Not Placed, Choosing An Ending To Fit
        else
            EndFilter();
    }

    //Called After A Filter Doesnt Have Valid Rooms (Filter Goes Down) (Similar Process)
    private void EndFilter()
    {
        // Needs an exact match, with openings only where neighbour doors are, so an end room opens
        // no new exits.
        foreach (GameObject room in EndRooms)
        {
            RoomData roomData = room.GetComponent<RoomData>();
            bool roomIsValid = true;

            //Checking Openings
            for (int i = 0; i < 4; i++)
            {
                if (roomData.openings[i] != neighborsWithDoors[i])
                {
                    roomIsValid = false;
                    break;
                }
            }
            if (roomIsValid)
                validRooms.Add(room);
        }

        GameObject roomToSpawn = validRooms[Random.Range(0, validRooms.Count)];
        roomManager.currentRooms++;
        PlaceRooms(roomToSpawn);
    }

    /// <summary>
    /// Same two passes as StandardFilter, over Hallways. A hallway does not raise currentRooms.
    /// When none fits, blockedHallwayFixer is placed instead.
    /// </summary>
    private void HallwayFilter()
    {
        foreach(GameObject room in Hallways)
        {
            RoomData roomData = room.GetComponent<RoomData>();
            bool roomIsValid = true;
            
            for (int i = 0; i < 4; i++)
            {
                if (neighborsWithDoors[i] && !roomData.openings[i])
                {
                    roomIsValid = false;
                    break;
                }
            }
            if (roomIsValid)
                validRooms.Add(room);
        }
        for (int i = validRooms.Count - 1; i >= 0; i--)
        {
            RoomData roomData = validRooms[i].GetComponent<RoomData>();
            bool removeRoom = false;
            for (int j = 0; j < 4; j++)
            {
                if (roomData.openings[j] && neighborsOccupied[j] && !neighborsWithDoors[j])
                {
                    removeRoom = true;
                    break;
                }
            }
            if (removeRoom)
                validRooms.RemoveAt(i);
        }
        if (validRooms.Count == 0)
            PlaceRooms(blockedHallwayFixer);
        else
        {
            GameObject roomToSpawn = validRooms[Random.Range(0, validRooms.Count)];
            PlaceRooms(roomToSpawn);
        }
    }
    
    //Places Rooms
    private void PlaceRooms(GameObject prefab)
    {
        // Spawned at the ghost's own position with no rotation, so prefab openings keep the
        // direction indices checked above.
        GameObject placedRoom = Instantiate(prefab, transform.position, Quaternion.identity);

        //Add To Culling
        dynamicCulling.allRooms.Add(placedRoom);

        //Reset Filter Calls
        roomManager.ResetActiveRoomPlacement();
        // Removing the ghost after spawning means each ghost places at most one prefab.
        Destroy(gameObject);
    }
}
