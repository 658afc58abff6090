/*
 * Helpers that create GameObjects and attach common components, each set up before it is returned,
 * for the prefab and scene builders to use. Fields named in Add and Set go one by one to
 * World.Set, so a component can be wired by field name, public or private. Button puts its click
 * action into the shared clicks table, where Host finds it by object name and calls it directly.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Small helpers the scene and prefab code builds with (blank art)
public static class Build
{
    // UI buttons and what the scene wires their click to
    public static readonly Dictionary<GameObject, Action> clicks = new Dictionary<GameObject, Action>();

    /// <summary>
    /// Tag, layer, parent and position are all applied before the active flag, so the object takes
    /// its final state only after it is fully placed. The layer name is looked up with
    /// LayerMask.NameToLayer, so it has to be one that Host.Start registers, such as Enemy or
    /// Walls.
    /// </summary>
    public static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, bool active = true, string tag = null, string layer = null)
    {
        var go = new GameObject(name);
        if (tag != null) go.tag = tag;
        if (layer != null) go.layer = LayerMask.NameToLayer(layer);
        // Passing false keeps local values, so the x and y set next are relative to the parent and
        // not to the world.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        go.SetActive(active);
        return go;
    }

    // A UI object (RectTransform)
    public static GameObject Ui(string name, GameObject parent, bool active = true)
    {
        // Created with a RectTransform so UI layout applies; the parent's transform is read with
        // no check, so parent must not be null.
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    // Adds a component and sets its fields by name, private or public, as the inspector does
    public static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
    {
        // The fields are set right after AddComponent, before the component is handed back to the
        // caller.
        var c = go.AddComponent<T>();
        Set(c, fields);
        return c;
    }

    public static void Set(Component target, params (string field, object value)[] fields)
    {
        // The pairs are applied in the order given.
        foreach (var (field, value) in fields) World.Set(target, field, value);
    }

    public static BoxCollider2D Box(GameObject go, float width, float height, bool trigger = false)
    {
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return box;
    }

    public static CircleCollider2D Circle(GameObject go, float radius, bool trigger = false)
    {
        var circle = go.AddComponent<CircleCollider2D>();
        circle.radius = radius;
        circle.isTrigger = trigger;
        return circle;
    }

    public static Rigidbody2D Body(GameObject go, RigidbodyType2D type = RigidbodyType2D.Dynamic)
    {
        var rb = go.AddComponent<Rigidbody2D>();
        rb.bodyType = type;
        return rb;
    }

    public static SpriteRenderer Sprite(GameObject go) => go.AddComponent<SpriteRenderer>();

    public static TextMeshProUGUI Text(string name, GameObject parent, string text = "", bool active = true)
    {
        var t = Ui(name, parent, active).AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    public static Image Image(string name, GameObject parent, bool active = true) => Ui(name, parent, active).AddComponent<Image>();

    public static GameObject Button(string name, GameObject parent, Action onClick, bool active = true)
    {
        var go = Ui(name, parent, active);
        // The label is the name with "Button" removed, so "ResumeButton" reads "Resume".
        Text("Label", go, name.Replace("Button", ""));
        // Keyed by the object, so registering the same object again replaces its action.
        clicks[go] = onClick;
        return go;
    }

    /// <summary>
    /// One channel at 44100 samples per second; 0.2 seconds gives 8820 samples, and the cast drops
    /// any fraction.
    /// </summary>
    public static AudioClip Clip(string name, float seconds = 0.5f) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    public static GameObject Prefab(Func<GameObject> build) => World.Prefab(build);

    // An animator controller: the first state is the default one
    public static RuntimeAnimatorController Controller(string name, params (string state, float length, bool loop, string next)[] states)
    {
        // States are added in the order passed, each with its length, loop flag and the state that
        // follows it.
        var controller = new RuntimeAnimatorController(name);
        foreach (var (state, length, loop, next) in states) controller.AddState(state, length, loop, next);
        return controller;
    }

    public static Animator Animator(GameObject go, RuntimeAnimatorController controller)
    {
        var animator = go.AddComponent<Animator>();
        animator.runtimeAnimatorController = controller;
        return animator;
    }
}
