// Stand-in for Unity's Animator (UnityEngine): states with lengths, end transitions and animation events,
// from a controller the host makes. No curves or blending.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimatorState
    {
        public string name;
        public float length = 1f;
        public bool loop;
        public string next;
        public readonly List<(float time, string method)> events = new List<(float, string)>();
        public AnimatorState Event(float time, string method) { events.Add((time, method)); return this; }
    }

    public class RuntimeAnimatorController : Object
    {
        public readonly List<AnimatorState> states = new List<AnimatorState>();
        public RuntimeAnimatorController(string name) { this.name = name; }
        // The first state added is the default one
        public AnimatorState AddState(string name, float length, bool loop = false, string next = null)
        {
            var state = new AnimatorState { name = name, length = length, loop = loop, next = next };
            states.Add(state);
            return state;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float normalizedTime;
        /// <summary>
        /// Compares the short state name only; Unity's IsName also accepts the layer-qualified full
        /// path.
        /// </summary>
        public bool IsName(string name) => stateName == name;
    }

    public class Animator : Behaviour
    {
        [SerializeField] RuntimeAnimatorController controller;
        AnimatorState state;
        float stateTime;
        bool entered;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set { controller = value; state = null; }
        }

        AnimatorState Current
        {
            get
            {
                if (state == null && controller != null && controller.states.Count > 0) Enter(controller.states[0]);
                return state;
            }
        }

        void Enter(AnimatorState s)
        {
            state = s;
            stateTime = 0f;
            entered = true;
        }

        /// <summary>
        /// Jumps to the state at once and ignores normalizedTransitionDuration, where Unity blends
        /// into it over that fraction of time.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration)
        {
            var s = controller?.states.FirstOrDefault(x => x.name == stateName);
            if (s == null)
            {
                Debug.LogWarning($"Animator on {name}: no state {stateName}");
                return;
            }
            Enter(s);
        }

        /// <summary>
        /// layerIndex is ignored: the stub has one layer, where Unity reads the given layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var s = Current;
            return s == null ? new AnimatorStateInfo() : new AnimatorStateInfo { stateName = s.name, normalizedTime = stateTime / s.length };
        }

        // Unity puts an animator back in its default state when its object is enabled again
        internal override void OnEnableChanged(bool on)
        {
            if (on) state = null;
        }

        void Advance(float dt)
        {
            var s = Current;
            if (s == null) return;
            float from = stateTime, to = stateTime + dt;
            bool first = entered;
            entered = false;
            if (s.loop)
            {
                for (float loopStart = (float)System.Math.Floor(from / s.length) * s.length; loopStart <= to; loopStart += s.length)
                    Fire(s, from - loopStart, to - loopStart, first && loopStart == 0);
                stateTime = to;
                return;
            }
            Fire(s, from, Mathf.Min(to, s.length), first);
            stateTime = to;
            if (to >= s.length && s.next != null && state == s)
            {
                var next = controller.states.FirstOrDefault(x => x.name == s.next);
                if (next != null) Enter(next);
            }
        }

        void Fire(AnimatorState s, float from, float to, bool includeStart)
        {
            foreach (var (time, method) in s.events)
            {
                if (state != s || gameObject.destroyed) return;
                if ((time > from && time <= to) || (includeStart && time == 0 && from == 0))
                    World.SendToObject(gameObject, method);
            }
        }

        internal static void StepAll(float dt)
        {
            foreach (var a in World.objects.Where(g => g.Live).SelectMany(g => g.GetComponents<Animator>()).ToList())
                if (a.enabled && !a.destroyed && a.gameObject.Live) a.Advance(dt);
        }
    }
}
