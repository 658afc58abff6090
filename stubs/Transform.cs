// Stand-in for Unity's Transform, RectTransform and SceneManager (UnityEngine): 2D transforms with parents, and scene loading.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentValue; set => SetParent(value, true); }
        public Transform root => parentValue == null ? this : parentValue.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 position = this.position, scale = lossyScale;
            Quaternion rotation = this.rotation;
            bool wasActive = gameObject.activeInHierarchy;
            parentValue?.children.Remove(this);
            parentValue = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                this.position = position;
                this.rotation = rotation;
                Vector3 p = newParent == null ? Vector3.one : newParent.lossyScale;
                localScale = new Vector3(Div(scale.x, p.x), Div(scale.y, p.y), Div(scale.z, p.z));
            }
            if (gameObject.isAsset || World.loading) return;
            if (!wasActive && gameObject.activeInHierarchy) World.Activate(gameObject);
            else if (wasActive && !gameObject.activeInHierarchy) World.Deactivate(gameObject);
        }

        static float Div(float a, float b) => b == 0 ? a : a / b;

        public Vector3 lossyScale => parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale);

        public Vector3 TransformPoint(Vector3 local) => position + rotation * Vector3.Scale(lossyScale, local);

        public Vector3 position
        {
            get => parentValue == null ? localPosition : parentValue.rotation * Vector3.Scale(parentValue.lossyScale, localPosition) + parentValue.position;
            set
            {
                if (parentValue == null) { localPosition = value; return; }
                Vector3 d = Quaternion.Euler(0, 0, -parentValue.rotation.angle) * (value - parentValue.position);
                Vector3 s = parentValue.lossyScale;
                localPosition = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
            }
        }

        public Quaternion rotation
        {
            get => parentValue == null ? localRotation : parentValue.rotation * localRotation;
            // Only the z angle is kept when setting rotation under a parent, so any x or y
            // rotation is dropped. Unity keeps the full world rotation.
            set => localRotation = parentValue == null ? value : Quaternion.Euler(0, 0, value.angle - parentValue.rotation.angle);
        }

        public Vector3 right => rotation * Vector3.right;

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        // Finds a child by path; inactive children too
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part && !c.gameObject.destroyed);
                if (t == null) return null;
            }
            return t;
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// A plain field in this stub: setting it does not move localPosition, unlike Unity, where
        /// anchoredPosition and localPosition follow each other.
        /// </summary>
        public Vector2 anchoredPosition;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
        public string name;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { buildIndex = World.activeScene, name = World.ActiveSceneName };
        public static void LoadScene(int sceneBuildIndex) => World.RequestLoad(sceneBuildIndex);
        public static void LoadScene(string sceneName) => World.RequestLoad(World.scenes.FindIndex(s => s.name == sceneName));
    }
}
