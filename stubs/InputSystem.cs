// Stand-in for Unity's Input System package (UnityEngine.InputSystem): actions bound to control paths that the host
// presses, releases and moves. Not the real package.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button }

    public class InputAction
    {
        /// <summary>
        /// Empty here, so a callback can read nothing from it; Unity's context carries ReadValue,
        /// the phase and the control.
        /// </summary>
        public struct CallbackContext { }

        // A 2DVector composite's parts: up, down, left, right
        public struct CompositeSyntax
        {
            internal string[] parts;

            public CompositeSyntax With(string part, string path)
            {
                parts[Array.IndexOf(new[] { "Up", "Down", "Left", "Right" }, part)] = path;
                return this;
            }
        }

        readonly InputActionType type;
        readonly List<string> paths = new List<string>();
        readonly List<string[]> composites = new List<string[]>();
        Vector2 value;
        public string name;
        public bool enabled { get; private set; }
        public event Action<CallbackContext> started, performed, canceled;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            this.name = name;
            this.type = type;
            if (binding != null) paths.Add(binding);
            InputSystem.actions.Add(this);
        }

        public void Enable()
        {
            enabled = true;
            value = Read();
        }

        public void Disable()
        {
            enabled = false;
            value = Vector2.zero;
        }

        public CompositeSyntax AddCompositeBinding(string composite)
        {
            var parts = new string[4];
            composites.Add(parts);
            return new CompositeSyntax { parts = parts };
        }

        /// <summary>
        /// Always reads a Vector2 and casts it, so ReadValue&lt;float&gt;() throws
        /// InvalidCastException here, while Unity returns a float such as 0 or 1 for a button.
        /// </summary>
        public T ReadValue<T>() where T : struct => (T)(object)(enabled ? Read() : Vector2.zero);

        // The most actuated binding drives the action; a 2DVector composite is normalized
        Vector2 Read()
        {
            Func<string, float> button = path => InputSystem.Value(path).magnitude;
            return paths.Select(InputSystem.Value)
                .Concat(composites.Select(c => new Vector2(button(c[3]) - button(c[2]), button(c[0]) - button(c[1])).normalized))
                .OrderByDescending(v => v.sqrMagnitude).FirstOrDefault();
        }

        // Started and performed when actuated, performed as a value changes, canceled back at rest
        internal void Changed()
        {
            if (!enabled) return;
            Vector2 before = value;
            value = Read();
            bool on = value != Vector2.zero, was = before != Vector2.zero;
            if (on && !was)
            {
                Fire(started);
                Fire(performed);
            }
            else if (on && type == InputActionType.Value && value != before) Fire(performed);
            else if (!on && was) Fire(canceled);
        }

        // Unity logs an exception thrown in a callback and goes on
        static void Fire(Action<CallbackContext> callbacks)
        {
            foreach (Action<CallbackContext> callback in callbacks?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                try { callback(new CallbackContext()); }
                catch (Exception e) { Debug.LogError($"Exception in input callback {callback.Method.Name}: {e.GetType().Name}: {e.Message}"); }
            }
        }
    }

    // The host's side: controls by path ("<Keyboard>/e", "<Gamepad>/rightStick") and the mouse
    public static class InputSystem
    {
        internal static readonly List<InputAction> actions = new List<InputAction>();
        static readonly Dictionary<string, Vector2> controls = new Dictionary<string, Vector2>();
        internal static Vector2 mouse;

        public static void Press(string controlPath) => Set(controlPath, Vector2.right);
        public static void Release(string controlPath) => Set(controlPath, Vector2.zero);
        public static void SetStick(string controlPath, Vector2 value) => Set(controlPath, value);
        public static void MoveMouse(Vector2 screenPosition) { mouse = screenPosition; }

        // Releases everything and forgets all actions
        public static void Reset()
        {
            actions.Clear();
            controls.Clear();
            mouse = Vector2.zero;
        }

        internal static Vector2 Value(string path) => path != null && controls.TryGetValue(path.ToLowerInvariant(), out var v) ? v : Vector2.zero;

        static void Set(string path, Vector2 value)
        {
            controls[path.ToLowerInvariant()] = value;
            foreach (var action in actions.ToArray()) action.Changed();
        }
    }

    public class Vector2Control
    {
        public Vector2 ReadValue() => InputSystem.mouse;
    }

    public class Mouse
    {
        public static Mouse current { get; } = new Mouse();
        public Vector2Control position { get; } = new Vector2Control();
    }
}

namespace UnityEngine
{
    // The old Input manager: the same mouse
    public static class Input
    {
        public static Vector3 mousePosition => InputSystem.InputSystem.mouse;
    }
}
