/*
 * Spawns a room's enemies when the player walks into its trigger, then watches them until all are
 * gone. On entry it notes whether the active weapon is a bow, disables its own collider, shows the
 * gates, and updates the room's art and map. It then picks the vertical or horizontal layout at
 * random. Each layout gives every group one random enemy prefab from the room manager and starts a
 * spawn coroutine for each of that group's positions. The spawn coroutines fill aliveEnemies,
 * share that list with the bow animator, and start UpdateGates, which drops destroyed enemies and
 * destroys this spawner once the list is empty.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// One set of spawn positions that will all receive the same enemy prefab.
/// </summary>
[Serializable]
public class Group
{
    public List<GameObject> spawnPositions;
}

public class EnemySpawnerCollider : MonoBehaviour
{
    public List<Group> verticalGroup = new List<Group>();
    public List<Group> horizontalGroup = new List<Group>();
    /// <summary>
    /// The same list object is handed to the bow animator when the weapon is a bow, so removals
    /// here are seen there.
    /// </summary>
    public List<GameObject> aliveEnemies = new List<GameObject>();

    [SerializeField] private BoxCollider2D boxCollider2D;
    [SerializeField] private GameObject gates;
    private RoomManager roomManagerScript;

    private WeaponStatsGenerator weaponStatsGenerator;
    private BowAnimator bowAnimator;
    private bool isBow;
    
    private List<GameObject> enemyGroup;
    [SerializeField] private GameObject enemySpawnParticle;
    public int roomDifficulty;
    public bool playerEntered;

    private void Start()
    {
        roomManagerScript = GameObject.Find("RoomManager").GetComponent<RoomManager>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            // The weapon is read on entry, so the weapon held at that moment decides whether the
            // bow animator is kept updated for this room.
            weaponStatsGenerator = GameObject.Find("Cyrus").GetComponent<PlayerMovement>().activeWeapon.GetComponent<WeaponStatsGenerator>();
            isBow = weaponStatsGenerator.type == WeaponStatsGenerator.DamageType.Bow;
            if (isBow)
            {
                bowAnimator = weaponStatsGenerator.GetComponentInChildren<BowAnimator>();
            }
            
            playerEntered = true;
            // Turning off the trigger keeps the room from spawning a second wave if the player
            // leaves and comes back in.
            boxCollider2D.enabled = false;
            gates.SetActive(true);
            
            RoomArtGenerator roomArtGenerator = gameObject.transform.parent.GetComponent<RoomArtGenerator>();
            roomArtGenerator.ApplyColor();
            roomArtGenerator.ExpandMap();
            
            ChooseEnemies();
        }
    }

    private void ChooseEnemies()
    {
        // Integer Range excludes its upper bound, so this is an even choice between 0 and 1.
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            VerticalGroup();
        }
        else
        {
            HorizontalGroup();
        }
    }

    private void VerticalGroup()
    {
        // One prefab per group: for example, two groups with three positions each spawn six
        // enemies of at most two kinds.
        enemyGroup = new List<GameObject>(verticalGroup.Count);
        for (int j = 0; j < verticalGroup.Count; j++)
        {
            int index = UnityEngine.Random.Range(0, roomManagerScript.enemies.Count);
            enemyGroup.Add(roomManagerScript.enemies[index]);
        }
        
        for (int j = 0; j < verticalGroup.Count; j++)
        {
            for (int k = 0; k < verticalGroup[j].spawnPositions.Count; k++)
            {
                // A null placeholder per position keeps the list non-empty before the first enemy
                // appears; UpdateGates removes nulls, including these.
                aliveEnemies.Add(null);
                StartCoroutine(SpawnEnemies(enemyGroup[j], verticalGroup[j].spawnPositions[k].transform.position));
            }
        }
    }

    private void HorizontalGroup()
    {
        enemyGroup = new List<GameObject>(horizontalGroup.Count);
        for (int j = 0; j < horizontalGroup.Count; j++)
        {
            int index = UnityEngine.Random.Range(0, roomManagerScript.enemies.Count);
            enemyGroup.Add(roomManagerScript.enemies[index]);
        }
        
        for (int j = 0; j < horizontalGroup.Count; j++)
        {
            for (int k = 0; k < horizontalGroup[j].spawnPositions.Count; k++)
            {
                aliveEnemies.Add(null);
                StartCoroutine(SpawnEnemies(enemyGroup[j], horizontalGroup[j].spawnPositions[k].transform.position));
            }
        }
    }

    private IEnumerator SpawnEnemies(GameObject prefab, Vector3 position)
    {
        GameObject particles = Instantiate(enemySpawnParticle, position, Quaternion.identity);
        // The spawn particle shows for 0.75 seconds before the enemy appears and is removed 0.25
        // seconds after.
        yield return new WaitForSeconds(0.75f);
        
        GameObject enemy = Instantiate(prefab, position, Quaternion.identity);
        if (enemy.CompareTag("Vampires"))
        {
            VampireAI vampire = enemy.GetComponent<VampireAI>();
            // Vampires get the spawner's position as their room center before they start running.
            vampire.roomCenter = new Vector2(transform.position.x, transform.position.y);
            vampire.Run();
        }
        aliveEnemies.Add(enemy);
        yield return new WaitForSeconds(0.25f);
        Destroy(particles);
        // Each spawned enemy starts its own UpdateGates loop, and all of them watch the same list.
        StartCoroutine(UpdateGates());
        
        if (isBow)
        {
            bowAnimator.enemies = aliveEnemies;
        }
    }

    private IEnumerator UpdateGates()
    {
        // Under Unity's object equality, destroyed enemies compare equal to null, so they are
        // swept out here.
        while (aliveEnemies.Count > 0)
        {
            // Walking backward lets RemoveAt delete entries without skipping the next one.
            for (int i = aliveEnemies.Count - 1; i >= 0; i--)
            {
                if (aliveEnemies[i] == null)
                {
                    aliveEnemies.RemoveAt(i);

                    if (isBow)
                    {
                        bowAnimator.enemies = aliveEnemies;
                    }
                }
            }
            yield return null;
        }
        
        // Reached once no entries remain, ending this spawner.
        Destroy(gameObject);
    }
}
