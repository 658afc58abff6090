// Stand-in for Unity's 2D physics (UnityEngine): bodies move by velocity, overlaps send trigger and collision
// messages. No collision response: nothing blocks.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType;
        public float mass = 1f;
        public Vector2 linearVelocity;
        internal Vector2? moveTarget;

        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
        public void MovePosition(Vector2 target) { moveTarget = target; }
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            linearVelocity += mode == ForceMode2D.Impulse ? force / mass : force * Time.fixedDeltaTime / mass;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var rb = t.gameObject.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        internal Vector2 Center => transform.TransformPoint(offset);
        internal bool Usable => enabled && !destroyed && gameObject.Live;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal Vector2 Half
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector2(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2);
            }
        }
        public Bounds bounds => new Bounds(Center, new Vector3(Half.x * 2, Half.y * 2, 0));
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            }
        }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
    }

    public static class Physics2D
    {
        internal static readonly HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        static List<Collider2D> AllColliders() =>
            World.objects.Where(g => g.Live).SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled).ToList();

        // One physics step: bodies move, then overlaps are compared with the last step's
        internal static void Simulate(float dt)
        {
            // Bodies move only by linearVelocity or a MovePosition target here. Unity also applies
            // gravity and drag to Dynamic bodies, and this stub does not, so a dynamic body with
            // zero velocity stays where it is.
            foreach (var rb in World.objects.Where(g => g.Live).SelectMany(g => g.GetComponents<Rigidbody2D>()).ToList())
            {
                if (rb.destroyed || rb.bodyType == RigidbodyType2D.Static) continue;
                if (rb.moveTarget.HasValue) rb.position = rb.moveTarget.Value;
                else if (rb.linearVelocity != Vector2.zero) rb.position += rb.linearVelocity * dt;
                rb.moveTarget = null;
            }

            var all = AllColliders();
            var bodies = all.Select(c => (c, rb: c.attachedRigidbody)).ToList();
            var moving = bodies.Where(b => b.rb != null).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (var (a, rbA) in moving)
                foreach (var (b, rbB) in bodies)
                {
                    if (a == b || ReferenceEquals(rbA, rbB)) continue;
                    if (rbB != null && now.Contains((b, a))) continue;
                    if (Overlap(a, b)) now.Add((a, b));
                }

            foreach (var pair in now)
            {
                bool fresh = !contacts.Contains(pair) && !contacts.Contains((pair.Item2, pair.Item1));
                Notify(pair.Item1, pair.Item2, fresh ? "Enter" : "Stay");
            }
            foreach (var pair in contacts)
                if (!now.Contains(pair) && !now.Contains((pair.Item2, pair.Item1)))
                    Notify(pair.Item1, pair.Item2, "Exit");
            contacts.Clear();
            contacts.UnionWith(now);
        }

        static void Notify(Collider2D a, Collider2D b, string phase)
        {
            // Messages go out for every overlapping pair, whatever the bodyType. Unity sends no
            // collision messages for Static against Static, and by default none for Kinematic
            // against Kinematic or Static.
            bool trigger = a.isTrigger || b.isTrigger;
            Send(a, b, trigger, phase);
            Send(b, a, trigger, phase);
        }

        static void Send(Collider2D self, Collider2D other, bool trigger, string phase)
        {
            if (self.gameObject.destroyed) return;
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            object arg = trigger ? other : (object)new Collision2D { collider = other };
            var targets = new List<GameObject> { self.gameObject };
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            foreach (var go in targets)
                foreach (var mb in go.GetComponents<MonoBehaviour>())
                    World.Send(mb, message, arg);
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca)
                return b is CircleCollider2D cb ? Vector2.Distance(ca.Center, cb.Center) < ca.WorldRadius + cb.WorldRadius
                    : CircleBox(ca.Center, ca.WorldRadius, (BoxCollider2D)b);
            var ba = (BoxCollider2D)a;
            if (b is CircleCollider2D c) return CircleBox(c.Center, c.WorldRadius, ba);
            var bb = (BoxCollider2D)b;
            // Boxes are tested as axis-aligned from lossyScale alone, so transform rotation is
            // ignored here and in CircleBox and RayBox. Unity turns BoxCollider2D shapes with the
            // transform.
            Vector2 d = ba.Center - bb.Center, ha = ba.Half, hb = bb.Half;
            return Math.Abs(d.x) < ha.x + hb.x && Math.Abs(d.y) < ha.y + hb.y;
        }

        static bool CircleBox(Vector2 center, float radius, BoxCollider2D box)
        {
            Vector2 c = box.Center, h = box.Half;
            var closest = new Vector2(Mathf.Clamp(center.x, c.x - h.x, c.x + h.x), Mathf.Clamp(center.y, c.y - h.y, c.y + h.y));
            return Vector2.Distance(closest, center) < radius;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            return AllColliders().Where(c => c is CircleCollider2D cc
                ? Vector2.Distance(cc.Center, point) < cc.WorldRadius + radius
                : CircleBox(point, radius, (BoxCollider2D)c)).ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            direction = direction.normalized;
            var hit = new RaycastHit2D { distance = float.MaxValue };
            foreach (var c in AllColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float? t = c is CircleCollider2D cc ? RayCircle(origin, direction, cc.Center, cc.WorldRadius) : RayBox(origin, direction, (BoxCollider2D)c);
                if (t.HasValue && t.Value <= distance && t.Value < hit.distance)
                    hit = new RaycastHit2D { collider = c, distance = t.Value, point = origin + direction * t.Value };
            }
            if (hit.collider == null) hit.distance = 0;
            return hit;
        }

        static float? RayBox(Vector2 o, Vector2 d, BoxCollider2D box)
        {
            Vector2 min = box.Center - box.Half, max = box.Center + box.Half;
            float tMin = 0, tMax = float.MaxValue;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = axis == 0 ? o.x : o.y, da = axis == 0 ? d.x : d.y;
                float lo = axis == 0 ? min.x : min.y, hi = axis == 0 ? max.x : max.y;
                if (Math.Abs(da) < 1e-8f)
                {
                    if (oa < lo || oa > hi) return null;
                    continue;
                }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
                if (tMin > tMax) return null;
            }
            return tMin;
        }

        static float? RayCircle(Vector2 o, Vector2 d, Vector2 c, float r)
        {
            Vector2 m = o - c;
            float b = Vector2.Dot(m, d), cc = Vector2.Dot(m, m) - r * r;
            if (cc <= 0) return 0;
            float disc = b * b - cc;
            if (b > 0 || disc < 0) return null;
            return -b - MathF.Sqrt(disc);
        }
    }
}
