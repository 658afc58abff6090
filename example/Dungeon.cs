using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;

public static partial class Prefabs
{
    // Directions 0 up, 1 right, 2 down, 3 left; cells are 23 x 13
    static readonly Vector2[] roomDirections = { new Vector2(0, 1), new Vector2(1, 0), new Vector2(0, -1), new Vector2(-1, 0) };
    static readonly Vector2 roomCell = new Vector2(23f, 13f);
    static readonly string[] roomTorchColours = { "red", "green", "yellow", "purple", "blue", "pink" };

    static void BuildDungeon()
    {
        // The ghost room probes its four edges for doors and rooms; its lists are set once the pieces exist
        GhostRoom = Build.Prefab(() =>
        {
            var ghost = Build.Obj("GhostRoom");
            var script = ghost.AddComponent<GhostRoom>();
            for (int d = 0; d < 4; d++)
            {
                Vector2 edge = Vector3.Scale(roomDirections[d], roomCell) / 2f;
                Build.Add<GhostRoomDoorCollision>(Build.Obj("Probe", ghost, edge.x, edge.y), ("direction", d), ("ghostRoom", script));
            }
            return ghost;
        });

        var torches = roomTorchColours.Select(c => Build.Controller(c + "Torch", ("Burn", 0.5f, true, null))).ToArray();
        var enemyRoomColor = RoomMapColor("EnemyRoomColor");

        // One end room per combination of openings; rooms are those with two or more
        var endRooms = Enumerable.Range(1, 15).Select(mask => RoomPiece("Room", Enumerable.Range(0, 4).Select(d => (mask >> d & 1) == 1).ToArray(), torches, enemyRoomColor)).ToArray();
        var rooms = endRooms.Where(r => r.GetComponent<RoomData>().openings.Count(o => o) >= 2).ToArray();
        var hallways = new[] { RoomPiece("Hallway", new[] { true, false, true, false }), RoomPiece("Hallway", new[] { false, true, false, true }) };
        // Where no straight hallway fits: a closed cell, walled on every side, that spawns nothing
        var fixer = RoomPiece("BlockedHallwayFixer", new bool[4]);
        var ghostRoom = GhostRoom.GetComponent<GhostRoom>();
        World.Set(ghostRoom, "Rooms", rooms);
        World.Set(ghostRoom, "EndRooms", endRooms);
        World.Set(ghostRoom, "Hallways", hallways);
        World.Set(ghostRoom, "blockedHallwayFixer", fixer);

        for (int i = 1; i <= 2; i++)
            Floors.Add(Build.Prefab(() => Build.Obj("Floor" + i)));

        // The special rooms, each with its point of interest
        Staircase = RoomSpecial("StaircaseRoom", root => RoomInteractable("Staircase", root, 0, 0, "Staircase", 1));
        Pedestal = RoomSpecial("PedestalRoom", root =>
        {
            // Blockades waits while the pedestal holds its two children, the text and the stand
            var pedestal = RoomPedestal(root, 0, 0, 0, 3);
            Build.Obj("Stand", pedestal);
            return pedestal;
        }, true);
        HealthPotion = RoomSpecial("HealthPotionRoom", root =>
        {
            var potion = RoomInteractable("HealthPotion", root, 0, 0, "HealthPotion", 1);
            potion.AddComponent<HealthPotionScale>();
            return potion;
        });
        Blacksmith = RoomSpecial("BlacksmithRoom", root => RoomInteractable("Anvil", root, 0, 0, "Anvil", 1));
        Shop = RoomSpecial("ShopRoom", root =>
        {
            var shop = Build.Obj("Shop", root);
            var weaponLock = shop.AddComponent<ShopWeaponLock>();
            for (int i = 1; i <= 3; i++)
            {
                var pedestal = RoomPedestal(shop, i * 4 - 8, 1, 1, 2);
                World.Set(weaponLock, "pedestal" + i, pedestal.transform);
                World.Set(weaponLock, "pedestal" + i + "Script", pedestal.GetComponent<WeaponGenerator>());
            }
            Build.Add<HealthPotionScale>(RoomInteractable("HealthPotion", shop, 0, -3, "HealthPotion", 1), ("isShopPotion", true));
            return shop;
        });
    }

    // A room, end room, hallway or the fixer from its openings; rooms (with torches) also get their art generator
    static GameObject RoomPiece(string name, bool[] openings, RuntimeAnimatorController[] torches = null, GameObject enemyRoomColor = null)
    {
        return Build.Prefab(() =>
        {
            var room = Build.Obj(name + string.Concat(Enumerable.Range(0, 4).Where(d => openings[d]).Select(d => "URDL"[d])));
            Build.Add<RoomData>(room, ("openings", openings));
            Build.Box(Build.Obj("RoomBoundaries", room, tag: "RoomBoundaries"), 23f, 13f, true);
            Build.Obj("Map", room, active: false);
            var expanders = torches == null ? null : Build.Obj("Expanders", room, active: false);
            for (int d = 0; d < 4; d++)
            {
                float length = d % 2 == 0 ? 23f : 13f;
                if (!openings[d])
                {
                    RoomEdgeBox("Wall", room, d, 0, length, false, "Wall", "Walls");
                    continue;
                }

                // A door gap 3 wide with a wall either side, and a spawn point in the next cell
                for (int side = -1; side <= 1; side += 2)
                    RoomEdgeBox("Wall", room, d, side * (length + 3f) / 4f, (length - 3f) / 2f, false, "Wall", "Walls");
                RoomEdgeBox("Door", room, d, 0, 3f, true, "Door").AddComponent<DoorDestroy>();
                Build.Add<SpawnPoint>(RoomNextCell("SpawnPoint", room, d), ("ghostRoom", GhostRoom));
                if (expanders != null)
                    RoomNextCell("MapExpander", expanders, d).AddComponent<MapExpander>();
            }
            if (torches == null) return room;

            var flames = Build.Obj("TorchFlames", room, active: false);
            for (int i = 0; i < 4; i++)
            {
                var torch = Build.Obj("Torch", flames, i % 2 == 0 ? -8f : 8f, i < 2 ? 5.5f : -5.5f);
                Build.Animator(torch, torches[0]);
                torch.AddComponent<Light2D>();
            }
            var art = Build.Add<RoomArtGenerator>(room, ("torchFlamesRoot", flames), ("mapWalls", Build.Obj("MapWalls", room, active: false)),
                ("expanders", expanders), ("enemyRoomColor", enemyRoomColor));
            for (int i = 0; i < torches.Length; i++)
                World.Set(art, roomTorchColours[i] + "Controller", torches[i]);
            return room;
        });
    }

    // A box 1 thick on edge d of the cell, its centre moved along the edge by offset
    static GameObject RoomEdgeBox(string name, GameObject parent, int d, float offset, float length, bool trigger, string tag, string layer = null)
    {
        bool horizontal = d % 2 == 0;
        Vector2 edge = Vector3.Scale(roomDirections[d], roomCell) / 2f;
        var go = Build.Obj(name, parent, edge.x + (horizontal ? offset : 0), edge.y + (horizontal ? 0 : offset), tag: tag, layer: layer);
        Build.Box(go, horizontal ? length : 1f, horizontal ? 1f : length, trigger);
        return go;
    }

    // A small kinematic trigger in the next cell through opening d
    static GameObject RoomNextCell(string name, GameObject parent, int d)
    {
        Vector2 next = Vector3.Scale(roomDirections[d], roomCell);
        var go = Build.Obj(name, parent, next.x, next.y);
        Build.Box(go, 1f, 1f, true);
        Build.Body(go, RigidbodyType2D.Kinematic);
        return go;
    }

    static GameObject RoomMapColor(string name) => Build.Prefab(() => Build.Obj(name));

    // A special room: Cyrus walking in shows its point of interest; the first weapon room blocks its doorways
    static GameObject RoomSpecial(string name, Func<GameObject, GameObject> pointOfInterest, bool blockades = false)
    {
        return Build.Prefab(() =>
        {
            var root = Build.Obj(name);
            Build.Box(root, 21f, 11f, true);
            var poi = pointOfInterest(root);
            poi.SetActive(false);
            GameObject walls = null;
            if (blockades)
            {
                walls = Build.Obj("Blockades", root, active: false);
                for (int d = 0; d < 4; d++)
                    RoomEdgeBox("Blockade", walls, d, 0, 3f, false, "Wall", "Walls");
            }
            Build.Add<NonSpawnerCollider>(root, ("POI", poi), ("blockades", walls), ("mapColor", RoomMapColor(name + "Color")));
            return root;
        });
    }

    // Something Cyrus interacts with: its trigger and the "press E" text
    static GameObject RoomInteractable(string name, GameObject parent, float x, float y, string tag, int childCountWhenActive)
    {
        var go = Build.Obj(name, parent, x, y, tag: tag);
        Build.Box(go, 2f, 2f, true);
        var text = Build.Obj("PressE", go, 0, 1.5f, false);
        text.AddComponent<TextMeshPro>().text = "Press E";
        Build.Add<InteractText>(go, ("pickUpText", text), ("childCountWhenActive", childCountWhenActive));
        return go;
    }

    // A pedestal that spawns a weapon; shop pedestals sell one depth deeper
    static GameObject RoomPedestal(GameObject parent, float x, float y, int depthIncrease, int childCountWhenActive)
    {
        var pedestal = RoomInteractable("Pedestal", parent, x, y, null, childCountWhenActive);
        Build.Add<WeaponGenerator>(pedestal, ("weaponPrefabs", Weapons), ("depthIncrease", depthIncrease));
        return pedestal;
    }
}
