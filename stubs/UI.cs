// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems) and TextMeshPro (TMPro):
// values, colours and change events, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0)
        {
            foreach (var l in listeners.ToArray()) l(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        [SerializeField] protected Color colorValue = Color.white;
        public virtual Color color { get => colorValue; set => colorValue = value; }
    }

    public class Image : Graphic { }

    public class Slider : Behaviour
    {
        /// <summary>
        /// Changing minValue or maxValue does not re-clamp the current value here, unlike Unity's
        /// Slider, which clamps it again when either limit is set.
        /// </summary>
        public float minValue, maxValue = 1f;
        [SerializeField] float sliderValue;
        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();
        public float value
        {
            get => sliderValue;
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == sliderValue) return;
                sliderValue = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Toggle : Behaviour
    {
        [SerializeField] bool on;
        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();
        public bool isOn
        {
            get => on;
            set
            {
                if (value == on) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public GameObject currentSelectedGameObject { get; private set; }

        public static EventSystem current
        {
            get
            {
                foreach (var go in World.objects)
                {
                    var es = go.Live ? go.GetComponent<EventSystem>() : null;
                    if (es != null && es.enabled) return es;
                }
                return null;
            }
        }

        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
    }
}

namespace TMPro
{
    using UnityEngine;
    using UnityEngine.Events;

    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
        public float fontSize = 36f;
        public float alpha
        {
            get => colorValue.a;
            set => colorValue = new Color(colorValue.r, colorValue.g, colorValue.b, value);
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public class TMP_Dropdown : Behaviour
    {
        [SerializeField] int selected;
        public UnityEvent<int> onValueChanged { get; } = new UnityEvent<int>();
        public int value
        {
            get => selected;
            set
            {
                // There is no options list and no clamp here, so any index is stored. Unity's
                // TMP_Dropdown clamps the value to the option range and ignores sets while the
                // list is empty.
                if (value == selected) return;
                selected = value;
                onValueChanged.Invoke(value);
            }
        }
        // Nothing is drawn
        public void RefreshShownValue() { }
    }
}
