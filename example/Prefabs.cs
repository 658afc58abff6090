using System.Collections.Generic;
using UnityEngine;

// The game's prefabs, built once in code (blank art) and kept as assets across scene loads
public static partial class Prefabs
{
    // Weapons.cs: scimitar, sai, mace, dagger, bow; and what weapons and PlayerHealth spawn
    public static List<GameObject> Weapons = new List<GameObject>();
    public static GameObject Arrow, EmpoweredAttack, EmpowerIcon, LightningBolt, LightningHit, EvadePopup;

    // Enemies.cs: rat, mummy, goblin, skeleton, sludge, vampire; the enemy spawners; what EnemyHealth spawns
    public static List<GameObject> Enemies = new List<GameObject>();
    public static List<GameObject> EnemySpawners = new List<GameObject>();
    public static GameObject DamagePopup, Coin, BleedingIcon, BurningIcon, FrozenIcon, PoisonedIcon, FireDeath, PoisonCloud, BloodDamage, ChillParticles;

    // Dungeon.cs: the ghost room (with rooms, hallways, end rooms and the fixer), floors and the special rooms
    public static GameObject GhostRoom, Staircase, Pedestal, Shop, Blacksmith, HealthPotion;
    public static List<GameObject> Floors = new List<GameObject>();

    static bool built;

    public static void Forget() { built = false; }

    public static void Ensure()
    {
        if (built) return;
        built = true;
        Weapons.Clear(); Enemies.Clear(); EnemySpawners.Clear(); Floors.Clear();
        BuildWeapons();
        BuildEnemies();
        BuildDungeon();
    }
}
