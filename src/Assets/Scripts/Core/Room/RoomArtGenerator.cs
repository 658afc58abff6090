using System.Collections.Generic;
using UnityEngine;

public class RoomArtGenerator : MonoBehaviour
{
    //Variables
    private RoomManager roomManager;

    public enum TorchColor
    {
        Red,
        Green,
        Yellow,
        Purple,
        Blue,
        Pink
    }

    [Header("Torches")]
    [SerializeField] private GameObject torchFlamesRoot;
    [SerializeField] RuntimeAnimatorController redController;
    [SerializeField] RuntimeAnimatorController greenController;
    [SerializeField] RuntimeAnimatorController yellowController;
    [SerializeField] RuntimeAnimatorController purpleController;
    [SerializeField] RuntimeAnimatorController blueController;
    [SerializeField] RuntimeAnimatorController pinkController;
    
    //Cached Componenets To Save Performance
    private TorchColor torchColor;
    private readonly Dictionary<TorchColor, Color> lightColorMap = new()
    {
        { TorchColor.Blue, HexToColor("0E4CDB") },
        { TorchColor.Green, HexToColor("60DE2D") },
        { TorchColor.Red, HexToColor("DA5D0E") },
        { TorchColor.Purple, HexToColor("7537AA") },
        { TorchColor.Yellow, HexToColor("E7E447") },
        { TorchColor.Pink, HexToColor("FF0093") }
    };
    private Dictionary<TorchColor, RuntimeAnimatorController> controllerMap;
    private Animator[] cachedAnimators;
    private UnityEngine.Rendering.Universal.Light2D[] cachedLights;

    
    [Header("Map")]
    public GameObject mapWalls; //Map Walls
    public GameObject expanders;
    private NonSpawnerCollider nonSpawnerScript;
    [SerializeField] GameObject enemyRoomColor;

    
    //Converts A Hex Code To Color Usable By Script (Used To Set Torch Color)
    private static Color HexToColor(string hex)
    {
        if (ColorUtility.TryParseHtmlString("#" + hex, out Color color))
            return color;

        Debug.LogWarning("Invalid hex color: " + hex);
        return Color.white;
    }

    void Start()
    {
        //Gets Manager And Assigns Room To Rooms Awaiting Art
        roomManager = GameObject.Find("RoomManager").GetComponent<RoomManager>();
        roomManager.roomArtGenerators.Add(this.gameObject);
    }

    //Called  Before OnEnable
    void Awake()
    {
        //Builds Controller Map
        controllerMap = new Dictionary<TorchColor, RuntimeAnimatorController>
        {
            { TorchColor.Red, redController },
            { TorchColor.Green, greenController },
            { TorchColor.Yellow, yellowController },
            { TorchColor.Purple, purpleController },
            { TorchColor.Blue, blueController },
            { TorchColor.Pink, pinkController }
        };

        //Cache Event Animators / Lights
        cachedAnimators = torchFlamesRoot.GetComponentsInChildren<Animator>(true);
        cachedLights = torchFlamesRoot.GetComponentsInChildren<UnityEngine.Rendering.Universal.Light2D>(true);
    }

    //Enemy Room, Red Torch Lighting
    public void EnemyRoom()
    {
        SpawnFloor();

        //Randomly Selects An Enemy Spawn Point
        int randomIndex = Random.Range(0, roomManager.enemySpawnPoints.Count);
        Instantiate(roomManager.enemySpawnPoints[randomIndex], transform.position, Quaternion.identity, transform);
        torchColor = TorchColor.Red;
    }

    //Shop Room, Purple Torch Lighting 
    public void ShopRoom()
    {
        SpawnFloor();
        GameObject instantiatedShop = Instantiate(roomManager.shop, transform.position, Quaternion.identity, transform);
        nonSpawnerScript = instantiatedShop.GetComponent<NonSpawnerCollider>();
        torchColor = TorchColor.Purple;
    }

    //Blacksmith Room, Blue Torch Lighting
    public void BlacksmithRoom()
    {
        SpawnFloor();
        GameObject instantiatedBlacksmith = Instantiate(roomManager.blacksmith, transform.position, Quaternion.identity, transform);
        nonSpawnerScript = instantiatedBlacksmith.GetComponent<NonSpawnerCollider>();
        torchColor = TorchColor.Blue;
    }

    //Weapon Room, Yellow Torch Lighing
    public void WeaponRoom()
    {
        SpawnFloor();
        GameObject instantiatedPedestal = Instantiate(roomManager.pedestal, transform.position, Quaternion.identity, transform);
        nonSpawnerScript = instantiatedPedestal.GetComponent<NonSpawnerCollider>();
        torchColor = TorchColor.Yellow;
    }

    //Health Potion Room, Pink Torch Lighting
    public void HealthPotionRoom()
    {
        SpawnFloor();
        GameObject instantiatedHealthPotion = Instantiate(roomManager.healthPotion, transform.position, Quaternion.identity, transform);
        nonSpawnerScript = instantiatedHealthPotion.GetComponent<NonSpawnerCollider>();
        torchColor = TorchColor.Pink;
    }
    
    //First Weapon Room, Yellow Torch Lighting
    public void FirstWeaponRoom()
    {
        SpawnFloor();
        GameObject instantiatedPedestal = Instantiate(roomManager.pedestal, transform.position, Quaternion.identity, transform);
        nonSpawnerScript = instantiatedPedestal.GetComponent<NonSpawnerCollider>();
        StartCoroutine(nonSpawnerScript.Blockades());
        torchColor = TorchColor.Yellow;
    }

    //Staircase Room, Green Torch Lighting
    public void StaircaseRoom()
    {
        SpawnFloor();
        GameObject instantiatedStaircase = Instantiate(roomManager.staircase, transform.position, Quaternion.identity, transform);
        nonSpawnerScript = instantiatedStaircase.GetComponent<NonSpawnerCollider>();
        torchColor = TorchColor.Green;
    }

    //Final Room, Red Torch Lighting
    public void SpawnEmptyRoom()
    {
        SpawnFloor();
        ExpandMap();
        torchColor = TorchColor.Red;
        ApplyColor(); //Not Called With Every Room, Colors The Torches
    }

    //Spawns All Default Objects Needed
    public void SpawnFloor()
    {
        //Randomly Selects A Sprite For The Floor
        int randomIndex = Random.Range(0, roomManager.enemyRoomPrefabs.Count);
        Instantiate(roomManager.enemyRoomPrefabs[randomIndex], transform.position, Quaternion.identity, transform);
        
        //Resets Filter For Room Filters
        roomManager.ResetActiveArtPlacement();
    }

    //Gives The Room A "Survey Color" Mask
    public void ExpandMap()
    {
        if (nonSpawnerScript != null)
            Instantiate(nonSpawnerScript.mapColor, transform.position, Quaternion.identity);
        else
            Instantiate(enemyRoomColor, transform.position, Quaternion.identity);

        //Removes Player Map Walls From Room
        Instantiate(mapWalls, transform.position, Quaternion.identity).SetActive(true);
        Destroy(mapWalls);
        expanders.SetActive(true);
    }
    
    //Sets Color For Torches Based On Type Of Room And Refits Color For Specific Rooms Like Yellow
    public void ApplyColor()
    {
        // Lookup animator
        if (!controllerMap.TryGetValue(torchColor, out var animator) || animator == null)
        {
            Debug.LogWarning($"No animator controller assigned for {torchColor}");
            return;
        }

        // Lookup color
        if (!lightColorMap.TryGetValue(torchColor, out Color lightColor))
        {
            Debug.LogWarning($"No light color defined for {torchColor}");
            return;
        }

        // Activate + assign animator controller
        torchFlamesRoot.SetActive(true);

        // Apply to cached animators
        foreach (var anim in cachedAnimators)
            anim.runtimeAnimatorController = animator;

        // Apply to cached torch lights + per-type overrides
        foreach (var light in cachedLights)
        {
            light.color = lightColor;
            // Yellow And Pink Need A Lower Intensity / Set Inner Radius
            if (torchColor == TorchColor.Yellow || torchColor == TorchColor.Pink)
            {
                light.intensity = 1f;
                light.pointLightInnerRadius = 0.85f;
            }
        }
    }
}
