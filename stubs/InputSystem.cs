// Stand-in for Unity's Input System package (UnityEngine.InputSystem): not the real package.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public enum InputActionType
    {
        Value,
        Button,
        PassThrough
    }

    public class InputAction
    {
        // Passed to started/performed/canceled callbacks.
        public struct CallbackContext
        {
            internal CallbackContext(InputAction action)
            {
                this.action = action;
            }

            public InputAction action { get; }

            public T ReadValue<T>() where T : struct
            {
                return action == null ? default : action.ReadValue<T>();
            }
        }

        // Returned by AddCompositeBinding; With adds a part binding and chains.
        public struct CompositeSyntax
        {
            private readonly Binding binding;

            internal CompositeSyntax(Binding binding)
            {
                this.binding = binding;
            }

            public CompositeSyntax With(string part, string path)
            {
                string key = part == null ? null : part.Trim().ToLowerInvariant();
                if (key != "up" && key != "down" && key != "left" && key != "right")
                    throw new ArgumentException("2DVector composite has no part '" + part + "'", nameof(part));
                binding.parts[key].Add(InputSystem.Normalize(path));
                return this;
            }
        }

        // A plain binding (path) or a 2DVector composite (parts).
        // Unity logs an exception thrown in a callback and goes on
        static void Fire(Action<CallbackContext> callbacks, CallbackContext context)
        {
            if (callbacks == null) return;
            foreach (Action<CallbackContext> callback in callbacks.GetInvocationList())
            {
                try { callback(context); }
                catch (Exception e) { Debug.LogError($"Exception in input callback {callback.Method.Name}: {e.GetType().Name}: {e.Message}"); }
            }
        }

        internal sealed class Binding
        {
            public string path;
            public Dictionary<string, List<string>> parts;
        }

        public string name;
        public bool enabled { get; private set; }
        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        private readonly InputActionType type;
        private readonly List<Binding> bindings = new List<Binding>();

        // State the events were last fired for.
        private bool inProgress;
        private float lastX, lastY, lastMagnitude;

        public InputAction(string name = null, InputActionType type = default, string binding = null)
        {
            this.name = name;
            this.type = type;
            if (binding != null)
                AddBinding(binding);
            InputSystem.actions.Add(this);
        }

        public void Enable()
        {
            if (enabled)
                return;
            enabled = true;
            ClearState();
        }

        public void Disable()
        {
            if (!enabled)
                return;
            enabled = false;
            bool wasInProgress = inProgress;
            ClearState();
            // As in Unity, disabling an action in progress cancels it.
            if (wasInProgress)
                canceled?.Invoke(new CallbackContext(this));
        }

        public InputAction AddBinding(string path)
        {
            bindings.Add(new Binding { path = InputSystem.Normalize(path) });
            return this;
        }

        public CompositeSyntax AddCompositeBinding(string composite)
        {
            string kind = composite == null ? "" : composite.Trim();
            int paren = kind.IndexOf('(');
            if (paren >= 0)
                kind = kind.Substring(0, paren).Trim();
            if (!kind.Equals("2DVector", StringComparison.OrdinalIgnoreCase) && !kind.Equals("Dpad", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Only the 2DVector composite is supported, not '" + composite + "'");

            Binding binding = new Binding { parts = new Dictionary<string, List<string>>() };
            binding.parts["up"] = new List<string>();
            binding.parts["down"] = new List<string>();
            binding.parts["left"] = new List<string>();
            binding.parts["right"] = new List<string>();
            bindings.Add(binding);
            return new CompositeSyntax(binding);
        }

        // Vector2 for a 2DVector composite or a stick; float (1/0 for buttons, else magnitude). Default when disabled.
        public T ReadValue<T>() where T : struct
        {
            if (typeof(T) != typeof(Vector2) && typeof(T) != typeof(float))
                throw new InvalidOperationException("Cannot read value of type '" + typeof(T).Name + "' from action '" + name + "'");
            if (!enabled)
                return default;

            Evaluate(out float x, out float y, out float magnitude);
            if (typeof(T) == typeof(Vector2))
                return (T)(object)new Vector2(x, y);
            return (T)(object)magnitude;
        }

        internal bool IsBoundTo(string control)
        {
            foreach (Binding binding in bindings)
            {
                if (binding.path != null && binding.path == control)
                    return true;
                if (binding.parts != null)
                {
                    foreach (List<string> paths in binding.parts.Values)
                    {
                        if (paths.Contains(control))
                            return true;
                    }
                }
            }
            return false;
        }

        // Called by InputSystem when one of this action's controls changed.
        internal void OnControlChanged()
        {
            if (!enabled)
                return;

            Evaluate(out float x, out float y, out float magnitude);
            CallbackContext context = new CallbackContext(this);

            if (type == InputActionType.Button)
            {
                bool pressed = magnitude >= InputSystem.PressPoint;
                if (pressed == inProgress)
                    return;
                SetState(pressed, x, y, magnitude);
                if (pressed)
                {
                    Fire(started, context);
                    if (enabled)
                        Fire(performed, context);
                }
                else
                {
                    Fire(canceled, context);
                }
                return;
            }

            if (x == lastX && y == lastY && magnitude == lastMagnitude)
                return;

            if (type == InputActionType.PassThrough)
            {
                SetState(false, x, y, magnitude);
                Fire(performed, context);
                return;
            }

            // Value: started+performed on actuation, performed on change, canceled back at zero.
            bool wasInProgress = inProgress;
            bool actuated = magnitude > 0f;
            SetState(actuated, x, y, magnitude);
            if (actuated && !wasInProgress)
            {
                Fire(started, context);
                if (enabled)
                    Fire(performed, context);
            }
            else if (actuated)
            {
                Fire(performed, context);
            }
            else if (wasInProgress)
            {
                Fire(canceled, context);
            }
        }

        internal void ClearState()
        {
            SetState(false, 0f, 0f, 0f);
        }

        private void SetState(bool progress, float x, float y, float magnitude)
        {
            inProgress = progress;
            lastX = x;
            lastY = y;
            lastMagnitude = magnitude;
        }

        // The most actuated binding drives the action, as in Unity.
        private void Evaluate(out float x, out float y, out float magnitude)
        {
            x = 0f;
            y = 0f;
            magnitude = 0f;
            foreach (Binding binding in bindings)
            {
                float bx, by, bm;
                if (binding.parts != null)
                {
                    // 2DVector, digital normalized (Unity's default mode).
                    bx = PartValue(binding, "right") - PartValue(binding, "left");
                    by = PartValue(binding, "up") - PartValue(binding, "down");
                    bm = (float)Math.Sqrt(bx * bx + by * by);
                    if (bm > 0f)
                    {
                        bx /= bm;
                        by /= bm;
                        bm = 1f;
                    }
                }
                else
                {
                    InputSystem.ControlValue(binding.path, out bx, out by, out bm);
                }

                if (bm > magnitude)
                {
                    x = bx;
                    y = by;
                    magnitude = bm;
                }
            }
        }

        private static float PartValue(Binding binding, string part)
        {
            float value = 0f;
            foreach (string path in binding.parts[part])
            {
                InputSystem.ControlValue(path, out _, out _, out float m);
                if (m >= InputSystem.PressPoint)
                    value = 1f;
            }
            return value;
        }
    }

    // The host's side: the console host and tests drive input through these.
    public static class InputSystem
    {
        internal const float PressPoint = 0.5f;

        internal static readonly List<InputAction> actions = new List<InputAction>();
        private static readonly HashSet<string> pressed = new HashSet<string>();
        private static readonly Dictionary<string, Vector2> sticks = new Dictionary<string, Vector2>();
        internal static Vector2 mousePosition = new Vector2(0f, 0f);

        public static void Press(string controlPath)
        {
            string control = Normalize(controlPath);
            if (pressed.Add(control))
                Notify(control);
        }

        public static void Release(string controlPath)
        {
            string control = Normalize(controlPath);
            if (pressed.Remove(control))
                Notify(control);
        }

        public static void SetStick(string controlPath, Vector2 value)
        {
            string control = Normalize(controlPath);
            bool had = sticks.TryGetValue(control, out Vector2 old);
            if (had && old.x == value.x && old.y == value.y)
                return;
            if (!had && value.x == 0f && value.y == 0f)
                return;

            if (value.x == 0f && value.y == 0f)
                sticks.Remove(control);
            else
                sticks[control] = value;
            Notify(control);
        }

        public static void MoveMouse(Vector2 screenPosition)
        {
            mousePosition = screenPosition;
        }

        // Releases everything, puts the mouse at (0,0) and forgets all actions (no events fire).
        public static void Reset()
        {
            foreach (InputAction action in actions)
                action.ClearState();
            actions.Clear();
            pressed.Clear();
            sticks.Clear();
            mousePosition = new Vector2(0f, 0f);
        }

        internal static string Normalize(string controlPath)
        {
            return controlPath == null ? "" : controlPath.Trim().ToLowerInvariant();
        }

        // A stick gives its vector; a button gives 1 when pressed.
        internal static void ControlValue(string control, out float x, out float y, out float magnitude)
        {
            if (sticks.TryGetValue(control, out Vector2 stick))
            {
                x = stick.x;
                y = stick.y;
                magnitude = (float)Math.Sqrt(x * x + y * y);
                return;
            }
            x = 0f;
            y = 0f;
            magnitude = pressed.Contains(control) ? 1f : 0f;
        }

        // Callbacks may create or disable actions, so work on a copy.
        private static void Notify(string control)
        {
            foreach (InputAction action in actions.ToArray())
            {
                if (action.IsBoundTo(control))
                    action.OnControlChanged();
            }
        }
    }

    public class Vector2Control
    {
        private readonly Func<Vector2> read;

        internal Vector2Control(Func<Vector2> read)
        {
            this.read = read;
        }

        public Vector2 ReadValue()
        {
            return read();
        }
    }

    public class Mouse
    {
        public static Mouse current { get; } = new Mouse();

        public Vector2Control position { get; } = new Vector2Control(() => InputSystem.mousePosition);

        private Mouse()
        {
        }
    }
}

namespace UnityEngine
{
    // The old Input manager's mouse position, reading the same mouse.
    public static class Input
    {
        public static Vector3 mousePosition
        {
            get
            {
                Vector2 position = UnityEngine.InputSystem.Mouse.current.position.ReadValue();
                return new Vector3(position.x, position.y, 0f);
            }
        }
    }
}
