using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives generation over frames. It places one spawn point at a time, then dresses rooms one art
/// generator at a time, then lets the player load.
/// </summary>
public class RoomManager : MonoBehaviour
{
    // Variables
    public List<GameObject> spawnPoints = new List<GameObject>();
    public List<GameObject> roomArtGenerators = new List<GameObject>();
    public List<GameObject> enemyRoomPrefabs;
    public List<GameObject> enemies;
    public List<GameObject> enemySpawnPoints = new List<GameObject>();
    private SpawnPoint spawnPointScript;
    [SerializeField] private DynamicCulling dynamicCulling;

    [Header("Player Stats")]
    public static int enemiesKilled = 0;
    public static float timePlayed = 0f;
    
    [Header("Complexity")]
    public int dungeonComplexity;
    public int depthStart;
    public static int currentDepth;

    [Header("Room Art")]
    public bool activeArtPlacement;
    public bool hasWeaponRoom = false;
    public bool hasHealthPotion = false;
    public bool hasShopsRoom = false;
    public bool hasStaircaseRoom = false;
    private bool hasStartRoom = false;
    private int repeatedRoomCount = 0;
    private bool currentShop;
    private bool previousShop;
    private bool includeWeaponRoom;
    private bool includeHealthPotion;

    [Header("Specific Room Art")]
    public GameObject staircase;
    public GameObject pedestal;
    public GameObject shop;
    public GameObject blacksmith;
    public GameObject healthPotion;

    [Header("Room Placement")]
    public int currentRooms = 0;
    private int projectedRooms;
    public bool loadPlayer = false;
    public bool changePlacingRooms = false;
    public bool placingRooms = true;
    public bool activeRoomPlacement = false;
    public bool currentRoomType = true;
    public int weaponRoomPick = -1;
    public int healthPotionPick = -1;
    public int staircaseRoomPick = -1;
    public int shopsPick = -1;


    //Start Called Before First Instantiation
    void Start()
    {
        //Resetting Ingame Stats To A New Game
        timePlayed = 0f;
        enemiesKilled = 0;
        // Stats and depth are static, so they are reset here for a new run.
        currentDepth = depthStart;
    }

    //Update Called Every Frame
    void Update()
    {
        //Stat Trackind
        if(!PlayerHealth.isDead)
            timePlayed += Time.deltaTime;

        // Placing initial rooms (first blue square onwards)
        if (placingRooms == true && activeRoomPlacement == false && spawnPoints.Count > 0)
        {
            //Filters Room And Art Generators Objects If They Have Been Destroyed
            for (int i = spawnPoints.Count - 1; i >= 0; i--)
            {
                // Destroyed Unity objects compare equal to null, so spawn points destroyed
                // elsewhere are dropped here.
                if (spawnPoints[i] == null)
                    spawnPoints.RemoveAt(i);
            }

            //All Remaining Spawn Points Were Destroyed
            if (spawnPoints.Count == 0)
                return;
            
            //Begins Room Placemnet
            activeRoomPlacement = true;
            // Rooms placed plus one per unoccupied queued spawn point. With 6 rooms and 3 free
            // points this gives 9, and a dungeonComplexity of 9 or less makes this point an ending
            // spawn.
            projectedRooms = currentRooms;

            //Accounting For Occupied Spawn Point As These Are Not Valid Rooms
            for (int i = 0; i < spawnPoints.Count; i++)
            {
                spawnPointScript = spawnPoints[i].GetComponent<SpawnPoint>();
                if (!spawnPointScript.isOccupied)
                    projectedRooms++;
            }
            
            spawnPointScript = spawnPoints[0].GetComponent<SpawnPoint>();

            //Calls Filters At SpawnPoints To Seek Valid Rooms
            if (projectedRooms >= dungeonComplexity)
                spawnPointScript.CheckAndSpawn(false); //Ending Spawn
            else
                spawnPointScript.CheckAndSpawn(true); //Ghost Spawn
            // Removed whether or not anything spawned. activeRoomPlacement stays set until a
            // placed room schedules its reset.
            spawnPoints.RemoveAt(0);
        }

        //When Placing Finsished, End Dynamic Culling Restriction
        else if (spawnPoints.Count == 0 && !changePlacingRooms)
        {
            // Runs once and ends the placement stage for good.
            changePlacingRooms = true;
            placingRooms = false;
        }

        //After Room Placement Art Placement
        if (!placingRooms)
        {
            //Starts Art Generator At Existing Rooms
            if (roomArtGenerators.Count > 0 && activeArtPlacement == false)
            {
                activeArtPlacement = true;
                RoomArtGenerator roomArtGenScript = roomArtGenerators[0].GetComponent<RoomArtGenerator>();

                //First Room
                if (!hasStartRoom)
                {
                    hasStartRoom = true;
                    roomArtGenScript.FirstWeaponRoom();
                }

                //Final Room
                else if (roomArtGenerators.Count == currentRooms)
                    roomArtGenScript.SpawnEmptyRoom();

                //Under Art Complexity, Placing Special Room
                else
                {
                    // The remaining generator count acts as the slot position, so a pick matches
                    // when exactly that many generators remain.
                    ChooseRoomPicks();
                    // Checked in this order. A pick whose include flag is false falls through to
                    // an enemy room.
                    if (roomArtGenerators.Count == staircaseRoomPick && !hasStaircaseRoom)
                    {
                        hasStaircaseRoom = true;
                        roomArtGenScript.StaircaseRoom();
                    }
                    else if (roomArtGenerators.Count == weaponRoomPick && !hasWeaponRoom && includeWeaponRoom)
                    {
                        hasWeaponRoom = true;
                        roomArtGenScript.WeaponRoom();
                    }
                    else if (roomArtGenerators.Count == healthPotionPick && !hasHealthPotion && includeHealthPotion)
                    {
                        hasHealthPotion = true;
                        roomArtGenScript.HealthPotionRoom();
                    }
                    else if (roomArtGenerators.Count == shopsPick && !hasShopsRoom)
                    {
                        hasShopsRoom = true;
                        if (currentShop)
                        {
                            roomArtGenScript.ShopRoom();
                            repeatedRoomCount++;
                        }
                        else
                        {
                            roomArtGenScript.BlacksmithRoom();
                            repeatedRoomCount++;
                        }
                    }
                    else
                        roomArtGenScript.EnemyRoom();
                }
                // Always advances, whichever branch ran.
                roomArtGenerators.RemoveAt(0);
            }

            //All Art Placed, Allow Player To Spawn, Toggle Dynamic Culling
            if (roomArtGenerators.Count == 0)
            {
                loadPlayer = true;
                dynamicCulling.CullRooms();
                MusicManager.SwitchToMusic("Game");
            }
        }
    }

    /// <summary>
    /// Its body runs once, because later calls return as soon as staircaseRoomPick is set. With
    /// currentRooms of 1 or less no pick is set, so it repeats on every call.
    /// </summary>
    private void ChooseRoomPicks()
    {
        if (staircaseRoomPick != -1)
            return;

        previousShop = currentShop;
        // Shop about 67% of the time, blacksmith otherwise.
        currentShop = UnityEngine.Random.value <= 0.67f; // Picks Shop Over Blacksmith At Frequency
        // repeatedRoomCount grows each time a shop or blacksmith is placed. Once it reaches 2 and
        // the same kind is drawn again, the kind is flipped.
        if (previousShop != currentShop) // Resets Count
            repeatedRoomCount = 0;
        else if (repeatedRoomCount == 2) // If Same Room 2 More Times, Change Room
        {
            currentShop = !currentShop;
            repeatedRoomCount = 0;
        }

        includeWeaponRoom = UnityEngine.Random.value <= 0.5f;
        includeHealthPotion = UnityEngine.Random.value <= 0.5f;
        includeHealthPotion = true;

        // Only Two Bool Options And Finding Proper Room Based On Complexity Of Floor Levels
        List<int> values = new List<int>();
        // Candidates run from 1 to currentRooms - 1. With 5 rooms that is 1 to 4, which fills all
        // four picks with distinct values. With 3 rooms only the staircase and weapon picks are
        // filled.
        for (int i = 1; i < currentRooms; i++)
            values.Add(i);
        
        // Shuffle the non-zero values
        for (int i = 0; i < values.Count; i++)
        {
            // Fisher-Yates shuffle. Random.Range on ints excludes the upper bound, so j runs from
            // i to Count - 1.
            int j = UnityEngine.Random.Range(i, values.Count);
            (values[i], values[j]) = (values[j], values[i]);
        }
            
        // Assigns First Index Not Zero
        if (values.Count >= 1)
            staircaseRoomPick = values[0];
        if (values.Count >= 2)
            weaponRoomPick = values[1];
        if (values.Count >= 3)
            healthPotionPick = values[2];
        if (values.Count >= 4)
            shopsPick = values[3];
    }

    //Coroutine For Placement Toggle
    public void ResetActiveRoomPlacement()
    {
        // Invoke finds the method by name, so renaming ResetRoomPlacement breaks this without an
        // error. The delay uses scaled time and does not elapse while timeScale is 0.
        Invoke("ResetRoomPlacement", 0.25f);
    }

    //Exits Coroutine Toggle
    void ResetRoomPlacement()
    {
        activeRoomPlacement = false;
    }

    //Coroutine for Art Generatino Toggle
    public void ResetActiveArtPlacement()
    {
        // Same name and scaled-time rule for ResetArtPlacement.
        Invoke("ResetArtPlacement", 0.25f);
    }

    //Exits Coroutine Toggle
    void ResetArtPlacement()
    {
        activeArtPlacement = false;
    }
}
