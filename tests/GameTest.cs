using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test launches the game afresh through the example host, with its own settings file
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// A fresh settings file per test keeps saved options from carrying over between tests.
    /// </summary>
    readonly string prefs = Path.Combine(Path.GetTempPath(), $"cyrus-test-{Guid.NewGuid():N}.txt");

    protected GameTest()
    {
        // Set before Host.Start so the game reads this file.
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefs);
        // A fixed seed makes every dungeon repeat.
        UnityEngine.Random.InitState(7);
        Host.Start();
    }

    public void Dispose() => File.Delete(prefs);

    protected static void Do(params string[] commands)
    {
        foreach (string c in commands) Host.Do(c);
    }

    protected static GameObject Find(string name) => Host.Named(name);

    protected static string Text(string path) => GameObject.Find(path).GetComponent<TMPro.TMP_Text>().text;

    // Plays from the menu until the dungeon is built and Cyrus is let in
    protected static RoomManager Play()
    {
        Do("button PlayButton", "wait 1.5");
        var rooms = Find("RoomManager").GetComponent<RoomManager>();
        // Waits up to 60 s (120 × 0.5) for the dungeon.
        for (int i = 0; i < 120 && !rooms.loadPlayer; i++) Host.Wait(0.5f);
        Assert.True(rooms.loadPlayer);
        // Two more seconds let Cyrus settle in.
        Host.Wait(2f);
        return rooms;
    }

    /// <summary>
    /// Any log line starting with "Exception" fails the test.
    /// </summary>
    protected static void NoExceptions() => Assert.DoesNotContain(World.logs, l => l.StartsWith("Exception"));
}
