/*
 * Runs the game from the console. Main calls Start, prints the screen, then reads one command per
 * line; Do carries it out and Screen prints the result after each one. The loop ends on "quit", at
 * the end of input, or once the application requests quit. Game time only moves through Wait,
 * which runs whole frames of FrameTime. Start resets the world, the scripts' static fields, the
 * button table and the prefab flag before registering scenes, so each launch begins from the same
 * state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The host's part: registers the scenes, runs the frames at 60 per second of game time, takes typed commands
// and prints what is on screen
public static class Host
{
    public const float FrameTime = 1f / 60f;

    /// <summary>
    /// Short key names mapped to input control paths; press, hold and release accept only these
    /// names.
    /// </summary>
    static readonly Dictionary<string, string> keys = new Dictionary<string, string>
    {
        { "w", "<Keyboard>/w" }, { "a", "<Keyboard>/a" }, { "s", "<Keyboard>/s" }, { "d", "<Keyboard>/d" },
        { "up", "<Keyboard>/upArrow" }, { "down", "<Keyboard>/downArrow" }, { "left", "<Keyboard>/leftArrow" },
        { "right", "<Keyboard>/rightArrow" }, { "e", "<Keyboard>/e" }, { "space", "<Keyboard>/space" },
        { "escape", "<Keyboard>/escape" }, { "m", "<Keyboard>/m" }, { "back", "<Gamepad>/buttonEast" },
        { "mouse", "<Mouse>/leftButton" }
    };

    /// <summary>
    /// Each static field mapped to the value it held at the first launch.
    /// </summary>
    static Dictionary<FieldInfo, object> statics;

    // A fresh start, as when the game is launched: the start menu loads
    public static void Start()
    {
        World.Reset();
        ResetStatics();
        Build.clicks.Clear();
        // Clearing the flag makes Prefabs.Ensure rebuild the prefabs the next time the Game scene
        // is built.
        Prefabs.Forget();
        World.SetLayer(6, "Enemy");
        World.SetLayer(7, "Walls");
        World.RegisterScene("StartMenu", Scenes.StartMenu);
        World.RegisterScene("Game", Scenes.Game);
        SceneManager.LoadScene(0);
        // One frame runs so the first printed screen reflects it.
        World.RunFrame(FrameTime);
    }

    // The scripts' static fields start from their initial values at each launch, as Unity's domain reload does
    static void ResetStatics()
    {
        // Generic type definitions are skipped because their static fields cannot be read without
        // type arguments. Constants and readonly fields are left out because they are never reset.
        var fields = typeof(PlayerMovement).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral && !f.IsInitOnly);
        // The first call takes the snapshot, and every later call writes those values back.
        if (statics == null)
            statics = fields.ToDictionary(f => f, f => f.GetValue(null));
        else
            foreach (var pair in statics) pair.Key.SetValue(null, pair.Value);
    }

    public static void Wait(float seconds)
    {
        // Runs round(seconds / FrameTime) frames: 0.5 seconds gives 30 frames and Wait(FrameTime)
        // gives 1. It stops early once quit is requested.
        for (int i = 0; i < Mathf.RoundToInt(seconds / FrameTime) && !Application.quitRequested; i++)
            World.RunFrame(FrameTime);
    }

    public static GameObject Named(string name) => World.SceneObjects.FirstOrDefault(g => g.name == name);

    // Runs one command; returns false when the program should end
    public static bool Do(string line)
    {
        // Words are split on spaces with empty entries dropped, so extra spaces do not matter.
        string[] p = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (p.Length == 0) return true;
        // The invariant culture makes "0.5" parse the same in any locale; a missing or malformed
        // argument throws.
        float Arg(int i) => float.Parse(p[i], CultureInfo.InvariantCulture);
        // The second word is looked up as an object name for every command; the result is null
        // when there is none.
        GameObject target = p.Length > 1 ? Named(p[1]) : null;
        if (p[0] is "press" or "hold" or "release" && (p.Length < 2 || !keys.ContainsKey(p[1])))
        {
            Console.WriteLine($"Unknown key: {line}");
            return true;
        }
        switch (p[0])
        {
            case "press":
                // The key is held for one frame, and five more frames run after release, six in
                // all.
                InputSystem.Press(keys[p[1]]);
                Wait(FrameTime);
                InputSystem.Release(keys[p[1]]);
                Wait(5 * FrameTime);
                break;
            case "hold": InputSystem.Press(keys[p[1]]); Wait(FrameTime); break;
            case "release": InputSystem.Release(keys[p[1]]); Wait(FrameTime); break;
            case "click": return Do("press mouse");
            case "mouse": InputSystem.MoveMouse(new Vector2(Arg(1), Arg(2))); Wait(FrameTime); break;
            case "look": InputSystem.SetStick("<Gamepad>/rightStick", new Vector2(Arg(1), Arg(2))); Wait(FrameTime); break;
            case "wait": Wait(Arg(1)); break;
            // A null target clears the current selection.
            case "select": EventSystem.current?.SetSelectedGameObject(target); break;
            case "button":
                // Only registered buttons that still exist and are active in the hierarchy count,
                // matched by name.
                var button = Build.clicks.Keys.FirstOrDefault(g => g && g.activeInHierarchy && g.name == p[1]);
                if (button == null) Console.WriteLine($"No button {p[1]} on screen");
                else
                {
                    EventSystem.current?.SetSelectedGameObject(button);
                    // The stored action is called directly instead of going through UI events.
                    Build.clicks[button]();
                    Wait(FrameTime);
                }
                break;
            // The named object must exist and carry the component; otherwise this throws.
            case "slider": target.GetComponent<Slider>().value = Arg(2); Wait(FrameTime); break;
            case "toggle": target.GetComponent<Toggle>().isOn = p[2] == "on"; Wait(FrameTime); break;
            // The argument is truncated to an option index, so 2.7 selects 2.
            case "dropdown": target.GetComponent<TMP_Dropdown>().value = (int)Arg(2); Wait(FrameTime); break;
            case "show": Console.Write(Objects()); break;
            case "quit": return false;
            default: Console.WriteLine($"Unknown command: {line}"); break;
        }
        return !Application.quitRequested;
    }

    /// <summary>
    /// Builds the path from the root down, such as "Canvas/PauseMenu/ResumeButton".
    /// </summary>
    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    // The scene, every active text, Cyrus, and the sounds and log lines since the last screen
    public static string Screen()
    {
        var s = new StringBuilder();
        s.AppendLine($"== {SceneManager.GetActiveScene().name}  time {Time.time:F2}s  timeScale {Time.timeScale}");
        // Only enabled texts with something in them are printed, with line breaks shown as " | ".
        foreach (var text in World.SceneObjects.SelectMany(g => g.GetComponents<TMP_Text>()).Where(t => t.enabled && t.text != ""))
            s.AppendLine($"  {PathOf(text.transform)}: {text.text.Replace("\n", " | ")}");
        var cyrus = Named("Cyrus");
        // The Cyrus line appears only while he is in the scene; health, coins and depth come from
        // static fields.
        if (cyrus != null)
            s.AppendLine($"  Cyrus at {cyrus.transform.position}  health {PlayerHealth.health:F1}/{PlayerHealth.baseHealth}  coins {CoinManager.coins:F0}  depth {RoomManager.currentDepth}");
        if (World.sounds.Count > 0) s.AppendLine("  sounds: " + string.Join(", ", World.sounds));
        foreach (var log in World.logs) s.AppendLine("  log: " + log);
        // Both lists are cleared so the next screen shows only new sounds and logs.
        World.sounds.Clear();
        World.logs.Clear();
        return s.ToString();
    }

    // Active objects with positions: roots and their children
    static string Objects()
    {
        var s = new StringBuilder();
        // Lists only roots and their direct children.
        foreach (var go in World.SceneObjects.Where(g => g.transform.parent == null || g.transform.parent.parent == null))
            s.AppendLine($"  {PathOf(go.transform)} {go.transform.position}");
        return s.ToString();
    }

    public static void Main(string[] args)
    {
        Start();
        Console.Write(Screen());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            bool go = Do(line);
            Console.Write(Screen());
            // The screen is still printed after "quit" before the loop stops.
            if (!go) break;
        }
    }
}
