/*
 * Checks dungeon generation and the flow between depths: the music, how placed pieces fit each
 * other's doors and are culled, what the first room and the special rooms hold, movement and the
 * camera, the ghost timer, the staircase, how a ghost room picks its piece, how room picks are
 * spread and how complexity grows with depth. Pieces lists what DynamicCulling holds, Openings
 * reads a piece's four door flags, and steps maps a door index to the neighbouring cell. Field and
 * World.Set reach private state so that single methods can be driven directly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Xunit;

public class DungeonTests : GameTest
{
    /// <summary>
    /// Reads an instance field by name, public or not. A wrong name makes GetField return null, so
    /// GetValue throws, and a wrong T fails the cast.
    /// </summary>
    static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

    /// <summary>
    /// Every placed piece as DynamicCulling lists them; index 0 is the first room, at the origin.
    /// </summary>
    static List<GameObject> Pieces() => Find("RoomManager").GetComponent<DynamicCulling>().allRooms;

    static bool[] Openings(GameObject piece) => piece.GetComponent<RoomData>().openings;

    /// <summary>
    /// Offsets to the neighbouring cell, indexed like RoomData.openings: 0 up, 1 right, 2 down, 3
    /// left. Cells are 23 wide and 13 tall, and (d + 2) % 4 gives the opposite side.
    /// </summary>
    static readonly Vector2[] steps = { new Vector2(0, 13), new Vector2(23, 0), new Vector2(0, -13), new Vector2(-23, 0) };

    /// <summary>
    /// Starts before Play: the intro plays while LobbyLoop is loaded but silent, and after 8.1 s
    /// the loop has taken over. Pressing Play stops it until GameLoop starts, and dying then
    /// choosing Main Menu brings back the lobby music.
    /// </summary>
    [Fact]
    public void MusicGoesFromLobbyToGameAndBack()
    {
        var intro = Find("IntroSource").GetComponent<AudioSource>();
        var loop = Find("LoopSource").GetComponent<AudioSource>();
        Assert.True(intro.isPlaying);
        Assert.Equal("LobbyLoop", loop.clip.name);
        Assert.False(loop.isPlaying);
        Do("wait 8.1");
        Assert.True(loop.isPlaying);
        Assert.False(intro.isPlaying);

        Do("button PlayButton");
        Assert.False(loop.isPlaying);
        Assert.Contains("ButtonPress", World.sounds);
        Play();
        Assert.Equal("GameLoop", loop.clip.name);
        Assert.True(loop.isPlaying);

        PlayerHealth.health = 0;
        Do("wait 2", "button MainMenuButton", "wait 0.1");
        Assert.True(intro.isPlaying);
        Assert.Equal("LobbyLoop", loop.clip.name);
    }

    [Fact]
    public void DungeonPiecesFitTheirNeighboursDoors()
    {
        var rooms = Play();
        var pieces = Pieces();
        Assert.True(rooms.currentRooms >= rooms.dungeonComplexity);
        Assert.False(rooms.placingRooms);
        Assert.DoesNotContain(World.SceneObjects, g => g.name == "Door" || g.name.StartsWith("GhostRoom"));
        // ToDictionary throws on a repeated key, so this also requires that no two pieces share a
        // position.
        var at = pieces.ToDictionary(p => (Vector2)p.transform.position);
        foreach (var piece in pieces)
            for (int d = 0; d < 4; d++)
            {
                bool hasNeighbour = at.TryGetValue((Vector2)piece.transform.position + steps[d], out var next);
                // An opening must face a piece, and neighbours must agree on the side they share,
                // e.g. a right opening (d = 1) against the neighbour's left (3), unless either one
                // is a BlockedHallwayFixer.
                if (Openings(piece)[d])
                    Assert.True(hasNeighbour);
                if (hasNeighbour && !piece.name.StartsWith("BlockedHallwayFixer") && !next.name.StartsWith("BlockedHallwayFixer"))
                    Assert.Equal(Openings(piece)[d], Openings(next)[(d + 2) % 4]);
            }

        var camera = Find("GameCamera").transform.position;
        // Exactly the pieces within 30 units of the camera are active.
        foreach (var piece in pieces)
            Assert.Equal(Vector3.Distance(camera, piece.transform.position) <= 30f, piece.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void FirstRoomHoldsTheWeaponBehindBlockadesAndOneRoomTheStairs()
    {
        var rooms = Play();
        var first = Pieces()[0];
        Assert.Equal(Vector3.zero, first.transform.position);
        Assert.NotNull(first.transform.Find("PedestalRoom (Clone)/Pedestal").GetComponent<WeaponGenerator>());
        Assert.Equal(3, first.transform.Find("PedestalRoom (Clone)/Pedestal").childCount);
        Assert.True(first.transform.Find("PedestalRoom (Clone)/Blockades").gameObject.activeSelf);
        Assert.All(first.GetComponentsInChildren<Light2D>(), l => Assert.Equal(new Color32(0xE7, 0xE4, 0x47, 255), (Color32)l.color));
        Assert.NotNull(Find("MapWalls (Clone)"));

        var special = new[] { "StaircaseRoom", "ShopRoom", "BlacksmithRoom", "HealthPotionRoom", "PedestalRoom" };
        // For each art-generated piece, takes the first child that names a special room or
        // EnemySpawner, or null. The count check then means there is one such piece for each room
        // counted in currentRooms.
        var roles = Pieces().Where(p => p.GetComponent<RoomArtGenerator>() != null)
            .Select(p => p.transform.Cast<Transform>().Select(c => c.name.Replace(" (Clone)", "")).FirstOrDefault(n => special.Contains(n) || n == "EnemySpawner"))
            .ToList();
        Assert.Equal(rooms.currentRooms, roles.Count);
        // Exactly one staircase, at most one shop or blacksmith, and at least one enemy room.
        Assert.Equal(1, roles.Count(r => r == "StaircaseRoom"));
        Assert.True(roles.Count(r => r == "ShopRoom" || r == "BlacksmithRoom") <= 1);
        Assert.Contains("EnemySpawner", roles);
    }

    [Fact]
    public void CyrusMovesDodgesFacesTheMouseAndTheCameraFollows()
    {
        // A square 1000×1000 screen letterboxes the camera to 16:9: viewport height = 1000 × 9/16
        // ÷ 1000 = 0.5625.
        UnityEngine.Screen.width = 1000;
        UnityEngine.Screen.height = 1000;
        Play();
        var camera = Find("GameCamera").GetComponent<Camera>();
        Assert.Equal(0.5625f, camera.rect.height, 3);
        var cyrus = Find("Cyrus").transform;
        // Walking right for a second with the mouse at the left edge moves Cyrus about 6 units and
        // flips him to face left (scale x -1). Moving the mouse to the right turns him back.
        Do("mouse 0 500", "hold d", "wait 1", "release d");
        Assert.InRange(cyrus.position.x, 5.5f, 6.5f);
        Assert.Equal(-1f, cyrus.localScale.x);
        Assert.Contains(World.sounds, s => s.StartsWith("Walk"));
        Do("mouse 1000 500", "wait 0.1");
        Assert.Equal(1f, cyrus.localScale.x);

        var dash = Find("DashSlider").GetComponent<Slider>();
        // A dash jumps ahead and empties the dash slider, which refills to 1 within 1.5 s. Walking
        // on past the room's edge moves the camera to the next cell, at x = 23.
        Do("press space");
        Assert.InRange(cyrus.position.x, 7.5f, 12f);
        Assert.True(dash.value < 0.2f);
        Do("hold d", "wait 0.5", "release d");
        Assert.Equal(23f, camera.transform.position.x);
        Do("wait 1");
        Assert.Equal(1f, dash.value);
        Assert.Equal(new Color32(255, 0, 12, 255), (Color32)Find("Fill").GetComponent<Image>().color);
        // Set back to 1920×1080 once the checks pass.
        UnityEngine.Screen.width = 1920;
        UnityEngine.Screen.height = 1080;
    }

    [Fact]
    public void GhostTimerRunsOutThenTheGhostHunts()
    {
        Play();
        var timer = Find("RoomManager").GetComponent<GhostTimer>();
        // Just after Play, the timer text already reads 1:58.
        Assert.Equal("1:58", Text("GameCamera/Canvas/Timer"));
        // Setting 119.5 s and waiting 0.6 passes the 120 s mark: the timer turns red, the warning
        // shows and time stops. Five seconds later the warning is gone and time runs again.
        timer.time = 119.5f;
        Do("wait 0.6");
        Assert.Equal(new Color32(168, 21, 21, 255), (Color32)Find("Timer").GetComponent<TMPro.TMP_Text>().color);
        Assert.NotNull(Find("GhostWarning"));
        Assert.Equal(0f, Time.timeScale);
        Do("wait 5");
        Assert.Null(Find("GhostWarning"));
        Assert.Equal(1f, Time.timeScale);
        var ghost = Find("Ghostie");
        Assert.True(ghost.GetComponent<SpriteRenderer>().enabled);
        // Waits up to 40 s for the ghost's first hit, which takes 100/2.9 ≈ 34.48 and leaves about
        // 65.52.
        for (int i = 0; i < 40 && PlayerHealth.health == 100; i++) Do("wait 1");
        Assert.Equal(100 - 100 / 2.9f, PlayerHealth.health, 3);
        Assert.True(ghost.GetComponent<GhostAI>().moveSpeed > 2f);
        // It floats about Cyrus's height, not ever further off
        for (int i = 0; i < 9; i++)
        {
            Do("wait 0.1");
            Assert.InRange(ghost.transform.position.y - Find("Cyrus").transform.position.y, -1.5f, 1.5f);
        }

        // The next depth's ghost comes with its warning too
        var rooms = Find("RoomManager").GetComponent<RoomManager>();
        // Loads the next depth directly, then polls loadPlayer up to 60 times at 0.5 s intervals
        // before running the timer out again.
        Find("RoomManager").GetComponent<SingletonManager>().LoadNewDungeon();
        Do("wait 3");
        for (int i = 0; i < 60 && !rooms.loadPlayer; i++) Do("wait 0.5");
        timer.time = 119.5f;
        Do("wait 0.6");
        Assert.NotNull(Find("GhostWarning"));
    }

    [Fact]
    public void StaircaseLeadsToTheNextDepth()
    {
        var rooms = Play();
        Find("RoomManager").GetComponent<GhostTimer>().time = 50f;
        // Cyrus stands in the staircase room and presses e. Time stops, and the Compiling Level
        // text gains one dot per step until it has three.
        Find("Cyrus").transform.position = Pieces().Select(p => p.transform.Find("StaircaseRoom (Clone)")).First(t => t != null).position;
        Do("wait 0.5", "press e", "wait 0.5");
        Assert.Equal(0f, Time.timeScale);
        Do("wait 0.6");
        Assert.StartsWith("Compiling Level", Text("GameCamera/Canvas/Compiling"));
        Do("wait 0.6");
        Assert.Equal("Compiling Level..", Text("GameCamera/Canvas/Compiling"));
        Do("wait 0.3");
        Assert.Equal("Compiling Level...", Text("GameCamera/Canvas/Compiling"));
        // Depth 2 brings complexity 7. Once loaded, at least 7 rooms exist, Cyrus starts at (-3,
        // 0, 0), and the ghost timer has restarted, reading 0.5 to 2 s.
        Assert.Equal(2, RoomManager.currentDepth);
        Assert.Equal(7, rooms.dungeonComplexity);
        for (int i = 0; i < 60 && !rooms.loadPlayer; i++) Do("wait 0.5");
        Do("wait 1.5");
        Assert.Null(Find("Compiling"));
        Assert.True(rooms.currentRooms >= 7);
        Assert.Equal(new Vector3(-3, 0, 0), Find("Cyrus").transform.position);
        Assert.InRange(Find("RoomManager").GetComponent<GhostTimer>().time, 0.5f, 2f);
        NoExceptions();
    }

    // A ghost room at a far cell beside the given pieces; returns what it placed
    static GameObject Ghost(Vector2 cell, bool filterType, int currentRooms, params (string piece, Vector2 at)[] neighbours)
    {
        // Neighbours are placed by name from the GhostRoom prefab's EndRooms, Hallways and
        // blockedHallwayFixer, and currentRooms is set. After 0.1 s, the piece the ghost room
        // chose is taken as the last one listed.
        var ghostPrefab = Prefabs.GhostRoom;
        var ghost = ghostPrefab.GetComponent<GhostRoom>();
        var all = Field<GameObject[]>(ghost, "EndRooms").Concat(Field<GameObject[]>(ghost, "Hallways")).Append(Field<GameObject>(ghost, "blockedHallwayFixer"));
        foreach (var (piece, at) in neighbours)
            Object.Instantiate(all.First(p => p.name == piece), at, Quaternion.identity);
        Find("RoomManager").GetComponent<RoomManager>().currentRooms = currentRooms;
        Object.Instantiate(ghostPrefab, cell, Quaternion.identity).GetComponent<GhostRoom>().filterType = filterType;
        Host.Wait(0.1f);
        return Pieces().Last();
    }

    [Fact]
    public void GhostRoomsPickPiecesThatFitDoorsAndOccupiedSides()
    {
        Play();
        var far = new Vector2(460, 260);
        // An end room with a hallway to its left can only open left: [up, right, down, left] = [F,
        // F, F, T].
        var end = Ghost(far, false, 3, ("HallwayRL", far - new Vector2(23, 0)));
        Assert.Equal(new[] { false, false, false, true }, Openings(end));
        Assert.Equal((Vector3)far, end.transform.position);

        // Each move of 130 is ten cells, which keeps the tries apart. With filterType on and a
        // BlockedHallwayFixer above, each of five random picks must open left, stay shut above and
        // have at least two openings.
        far += new Vector2(0, 130);
        for (int i = 0; i < 5; i++)
        {
            var room = Ghost(far, true, 3, ("HallwayRL", far - new Vector2(23, 0)), ("BlockedHallwayFixer", far + new Vector2(0, 13)));
            Assert.True(Openings(room)[3]);
            Assert.False(Openings(room)[0]);
            Assert.True(Openings(room).Count(o => o) >= 2);
            far += new Vector2(0, 130);
        }

        // x = 23 × 21 = 483, clear of the earlier cells. A HallwayUD above yields a HallwayUD;
        // adding a HallwayRL to the right yields a BlockedHallwayFixer instead.
        var hall = new Vector2(23 * 21, 260);
        Assert.Equal("HallwayUD (Clone)", Ghost(hall, true, 3, ("HallwayUD", hall + new Vector2(0, 13))).name);
        hall += new Vector2(0, 130);
        Assert.Equal("BlockedHallwayFixer (Clone)", Ghost(hall, true, 3, ("HallwayUD", hall + new Vector2(0, 13)), ("HallwayRL", hall + new Vector2(23, 0))).name);
        NoExceptions();
    }

    [Fact]
    public void ShopAndBlacksmithNeverComeThreeTimesRunning()
    {
        var rooms = Play();
        // Calls the private ChooseRoomPicks 300 times. It resets staircaseRoomPick to -1 before
        // each call and raises the private repeatedRoomCount after it.
        var choose = typeof(RoomManager).GetMethod("ChooseRoomPicks", BindingFlags.Instance | BindingFlags.NonPublic);
        var shops = new List<bool>();
        for (int i = 0; i < 300; i++)
        {
            rooms.staircaseRoomPick = -1;
            choose.Invoke(rooms, null);
            shops.Add(Field<bool>(rooms, "currentShop"));
            World.Set(rooms, "repeatedRoomCount", Field<int>(rooms, "repeatedRoomCount") + 1);
            var picks = new[] { rooms.staircaseRoomPick, rooms.weaponRoomPick, rooms.healthPotionPick, rooms.shopsPick };
            // The four picks are distinct room indexes between 1 and currentRooms - 1, so room 0
            // is never picked.
            Assert.Equal(4, picks.Distinct().Count());
            Assert.All(picks, p => Assert.InRange(p, 1, rooms.currentRooms - 1));
        }
        // currentShop never holds the same value three times in a row, and it is true 150 to 250
        // times out of 300.
        for (int i = 2; i < shops.Count; i++)
            Assert.False(shops[i] == shops[i - 1] && shops[i] == shops[i - 2]);
        Assert.InRange(shops.Count(s => s), 150, 250);
    }

    [Fact]
    public void DepthRaisesComplexityEveryThreeThenEveryFourDepths()
    {
        var rooms = Play();
        var singleton = Find("RoomManager").GetComponent<SingletonManager>();
        // Each pair is a starting depth and whether going one deeper raises complexity. Raises are
        // expected on reaching depths 2, 5, 14 and 18 but not 3, 15 or 19, in keeping with steps
        // of three up to 14 and four after that.
        foreach (var (from, raises) in new[] { (1, true), (2, false), (4, true), (13, true), (14, false), (17, true), (18, false) })
        {
            RoomManager.currentDepth = from;
            int complexity = rooms.dungeonComplexity;
            singleton.LoadNewDungeon();
            Do("wait 2.5");
            Assert.Equal(from + 1, RoomManager.currentDepth);
            Assert.Equal(complexity + (raises ? 1 : 0), rooms.dungeonComplexity);
        }
    }
}
