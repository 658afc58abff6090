/*
 * On start, spawns one random weapon prefab as a child at this position and sets up its stats for
 * a depth offset from the current dungeon depth.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponGenerator : MonoBehaviour
{
    [SerializeField] private List<GameObject> weaponPrefabs;
    [SerializeField] private int depthIncrease;
    public bool purchased;
    
    //Spawns in Weapon and generates its stats
    private void Start()
    {
        GameObject weaponObj = Instantiate(weaponPrefabs[Random.Range(0, weaponPrefabs.Count)], transform.position, Quaternion.identity, transform);
        WeaponStatsGenerator weaponStatsGenerator = weaponObj.GetComponent<WeaponStatsGenerator>();

        // Depth must be set before Initialize; for example, depth 3 with depthIncrease 2 gives
        // depth-5 stats.
        weaponStatsGenerator.depth = RoomManager.currentDepth + depthIncrease;
        weaponStatsGenerator.Initialize();
    }
}
