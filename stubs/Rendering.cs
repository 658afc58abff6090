// Stand-in for Unity's renderers, camera, materials and URP's Light2D: state only, nothing is drawn.
namespace UnityEngine
{
    public class Material : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        // Blank art: a unit square at the object, scaled
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), 0));
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public Rect rect = new Rect(0, 0, 1, 1);

        public static Camera main
        {
            get
            {
                foreach (var go in World.objects)
                    if (go.Live && go.CompareTag("MainCamera"))
                    {
                        var cam = go.GetComponent<Camera>();
                        if (cam != null && cam.enabled) return cam;
                    }
                return null;
            }
        }

        // Orthographic: a screen pixel to the world point it shows
        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            float w = Screen.width * rect.width, h = Screen.height * rect.height;
            float vx = (screen.x - rect.x * Screen.width) / w, vy = (screen.y - rect.y * Screen.height) / h;
            Vector3 p = transform.position;
            // Camera rotation is ignored here, unlike Unity, which maps the point through the
            // camera's whole transform.
            return new Vector3(p.x + (vx * 2 - 1) * orthographicSize * w / h, p.y + (vy * 2 - 1) * orthographicSize, p.z + screen.z);
        }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class Light2D : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
        public float pointLightInnerRadius;
    }
}
