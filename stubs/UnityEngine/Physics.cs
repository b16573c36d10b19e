// Stand-in for the Unity engine's physics: box colliders as world-space boxes, raycasts and trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    /// <summary>An axis-aligned box given by its center and full size; boxes that only touch do not intersect.</summary>
    public struct Bounds
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents { get { return size * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
        public bool Intersects(Bounds b)
        {
            Vector3 a0 = min, a1 = max, b0 = b.min, b1 = b.max;
            return a0.x < b1.x && a1.x > b0.x && a0.y < b1.y && a1.y > b0.y && a0.z < b1.z && a1.z > b0.z;
        }
    }

    public class Collider : Component
    {
        public Collider() { Physics.Hook(); }

        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        /// <summary>The colliders that take part in raycasts and triggers: enabled, on active objects.</summary>
        internal static List<Collider> LiveColliders()
        {
            return FindObjectsOfType<Collider>().Where(c => c.enabled).ToList();
        }
    }

    /// <summary>
    /// A box around the transform's world position plus center, sized by size times the world scale;
    /// a rotated transform gets the axis-aligned box that holds the rotated one.
    /// </summary>
    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center = Vector3.zero;
        [SerializeField] Vector3 m_Size = new Vector3(1, 1, 1);
        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale, r = transform.right, u = transform.up, f = transform.forward;
                Vector3 e = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f;
                Vector3 we = new Vector3(Math.Abs(r.x) * e.x + Math.Abs(u.x) * e.y + Math.Abs(f.x) * e.z,
                                         Math.Abs(r.y) * e.x + Math.Abs(u.y) * e.y + Math.Abs(f.y) * e.z,
                                         Math.Abs(r.z) * e.x + Math.Abs(u.z) * e.y + Math.Abs(f.z) * e.z);
                return new Bounds(transform.TransformPoint(center), we * 2);
            }
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);
        }

        /// <summary>The nearest enabled box that the ray enters within maxDistance (a box holding the origin is not hit).</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = RaycastAll(origin, direction, maxDistance).OrderBy(h => h.distance).FirstOrDefault();
            return hitInfo.collider != null;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
        {
            Ray ray = new Ray(origin, direction);
            var hits = new List<RaycastHit>();
            foreach (Collider c in Collider.LiveColliders())
            {
                float? d = Enter(ray, c.bounds);
                if (d.HasValue && d.Value <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = d.Value });
            }
            return hits.ToArray();
        }

        /// <summary>Distance at which the ray enters the box (slab test), or null.</summary>
        static float? Enter(Ray ray, Bounds b)
        {
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { b.min.x, b.min.y, b.min.z }, hi = { b.max.x, b.max.y, b.max.z };
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return null;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            if (tMin > tMax || tMin < 0) return null;
            return tMin;
        }

        // ---- trigger messages, checked once a frame before Update ----

        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>(new SamePair());

        class SamePair : IEqualityComparer<(Collider, Collider)>
        {
            public bool Equals((Collider, Collider) x, (Collider, Collider) y) { return ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2); }
            public int GetHashCode((Collider, Collider) p) { return RuntimeHelpers.GetHashCode(p.Item1) * 31 + RuntimeHelpers.GetHashCode(p.Item2); }
        }

        static Physics() { PlayerLoop.BeforeUpdate += CheckTriggers; }

        /// <summary>Makes sure the trigger check is hooked into the player loop.</summary>
        internal static void Hook() { }

        /// <summary>
        /// Sends OnTriggerEnter for pairs (one a trigger) that start overlapping and OnTriggerExit for
        /// pairs that stop, or whose box was disabled, deactivated or destroyed, to both objects.
        /// </summary>
        static void CheckTriggers()
        {
            List<Collider> live = Collider.LiveColliders();
            var now = new HashSet<(Collider, Collider)>(new SamePair());
            List<Bounds> boxes = live.Select(c => c.bounds).ToList();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && boxes[i].Intersects(boxes[j]))
                        now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }
            foreach (var p in touching.Where(p => !now.Contains(p)).ToList())
            {
                touching.Remove(p);
                Send(p.Item1, p.Item2, "OnTriggerExit");
                Send(p.Item2, p.Item1, "OnTriggerExit");
            }
            foreach (var p in now.Where(p => !touching.Contains(p)).ToList())
            {
                touching.Add(p);
                Send(p.Item1, p.Item2, "OnTriggerEnter");
                Send(p.Item2, p.Item1, "OnTriggerEnter");
            }
        }

        /// <summary>Calls the named message with the other collider on each MonoBehaviour of an existing, active object; exceptions are logged.</summary>
        static void Send(Collider to, Collider other, string message)
        {
            if (to == null || !to.gameObject.activeInHierarchy) return;
            foreach (MonoBehaviour mb in to.gameObject.GetComponents<MonoBehaviour>())
                if (mb != null) PlayerLoop.Call(mb, message, other);
        }
    }
}
