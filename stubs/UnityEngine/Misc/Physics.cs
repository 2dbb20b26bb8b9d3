// Stand-in for the Unity engine (UnityEngine): colliders, Rigidbody, LayerMask and Physics queries answered from the
// active colliders' shapes (positions, sizes, radii) by signed distances, and trigger messages from overlapping bounds; no simulation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public struct LayerMask
    {
        int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };
        /// <summary>
        /// Only Unity's built-in layer names are known here. A project's own layers give "" from
        /// LayerToName and -1 from NameToLayer, so GetMask skips them; Unity reads the project's
        /// layer settings.
        /// </summary>
        static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static string LayerToName(int layer) => layer >= 0 && layer < s_names.Length ? s_names[layer] : "";
        public static int NameToLayer(string name) { int i = Array.IndexOf(s_names, name); return string.IsNullOrEmpty(name) ? -1 : i; }
        public static int GetMask(params string[] names) { int m = 0; foreach (var n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point, normal;
        public float distance;
        public Collider collider => m_Collider;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1f, drag, angularDrag = 0.05f;
        public bool isKinematic, useGravity = true, detectCollisions = true;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        // Signed distance from a world point to the collider's surface (negative inside).
        internal abstract float Distance(Vector3 p);
        public abstract Bounds bounds { get; }
        internal float MaxScale { get { Vector3 s = transform.lossyScale; return Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }

        public Vector3 ClosestPointOnBounds(Vector3 p) => bounds.ClosestPoint(p);
        public Vector3 ClosestPoint(Vector3 p)
        {
            for (int i = 0; i < 32; i++) { float d = Distance(p); if (d <= 1E-05f) break; p -= Physics.Normal(this, p) * d; }
            return p;
        }
        public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => Physics.Cast(this, ray, 0f, maxDistance, out hit);

        internal static Bounds BoxBounds(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 h = Vector3.Scale(size * 0.5f, t.lossyScale), c = t.TransformPoint(center);
            Quaternion r = t.rotation;
            Vector3 ext = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                Vector3 axis = Vector3.zero; axis[i] = 1f;
                Vector3 a = r * axis;
                ext += new Vector3(Math.Abs(a.x), Math.Abs(a.y), Math.Abs(a.z)) * Math.Abs(h[i]);
            }
            return new Bounds(c, ext * 2f);
        }
        internal static float BoxDistance(Transform t, Vector3 center, Vector3 size, Vector3 p)
        {
            Vector3 h = Vector3.Scale(size * 0.5f, t.lossyScale);
            Vector3 l = Quaternion.Inverse(t.rotation) * (p - t.TransformPoint(center));
            Vector3 q = new Vector3(Math.Abs(l.x) - Math.Abs(h.x), Math.Abs(l.y) - Math.Abs(h.y), Math.Abs(l.z) - Math.Abs(h.z));
            return Vector3.Max(q, Vector3.zero).magnitude + Math.Min(Math.Max(q.x, Math.Max(q.y, q.z)), 0f);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        public override Bounds bounds => BoxBounds(transform, center, size);
        internal override float Distance(Vector3 p) => BoxDistance(transform, center, size, p);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * (2f * radius * MaxScale));
        internal override float Distance(Vector3 p) => (p - transform.TransformPoint(center)).magnitude - radius * MaxScale;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public int direction = 1;
        void Segment(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = transform.lossyScale, axis = Vector3.zero;
            axis[direction] = 1f;
            float along = Math.Abs(s[direction]);
            r = radius * Math.Max(Math.Abs(s[(direction + 1) % 3]), Math.Abs(s[(direction + 2) % 3]));
            float half = Math.Max(0f, height * 0.5f * along - r);
            Vector3 c = transform.TransformPoint(center), d = transform.rotation * axis;
            a = c - d * half; b = c + d * half;
        }
        public override Bounds bounds
        {
            get { Segment(out var a, out var b, out float r); var bb = new Bounds(a, Vector3.one * 2f * r); bb.Encapsulate(new Bounds(b, Vector3.one * 2f * r)); return bb; }
        }
        internal override float Distance(Vector3 p)
        {
            Segment(out var a, out var b, out float r);
            Vector3 ab = b - a;
            float t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude) : 0f;
            return (p - (a + ab * t)).magnitude - r;
        }
    }

    // The mesh collider answers as the box of its mesh's bounds.
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;
        Bounds Local => sharedMesh != null ? sharedMesh.bounds : default(Bounds);
        public override Bounds bounds => BoxBounds(transform, Local.center, Local.size);
        internal override float Distance(Vector3 p) => BoxDistance(transform, Local.center, Local.size, p);
    }

    public class WheelCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, suspensionDistance = 0.3f, mass = 20f, motorTorque, brakeTorque, steerAngle;
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * (2f * radius * MaxScale));
        internal override float Distance(Vector3 p) => (p - transform.TransformPoint(center)).magnitude - radius * MaxScale;
    }

    // A flat terrain: the horizontal plane at the collider's height, solid below it.
    public class TerrainCollider : Collider
    {
        public override Bounds bounds => new Bounds(transform.position, new Vector3(1E+06f, 0f, 1E+06f));
        internal override float Distance(Vector3 p) => p.y - transform.position.y;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = -5, AllLayers = -1;
        public static bool queriesHitTriggers = true;
        static readonly HashSet<long> s_ignoredPairs = new HashSet<long>();
        static long Pair(int a, int b) => ((long)Math.Min(a, b) << 32) | (uint)Math.Max(a, b);

        static IEnumerable<Collider> Active(int mask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled && ((1 << c.gameObject.layer) & mask) != 0 && (triggers || !c.isTrigger));
        }

        internal static Vector3 Normal(Collider c, Vector3 p)
        {
            const float e = 1E-04f;
            Vector3 n = new Vector3(c.Distance(p + Vector3.right * e) - c.Distance(p - Vector3.right * e),
                c.Distance(p + Vector3.up * e) - c.Distance(p - Vector3.up * e), c.Distance(p + Vector3.forward * e) - c.Distance(p - Vector3.forward * e));
            return n.sqrMagnitude > 0f ? n.normalized : Vector3.up;
        }

        // Sphere tracing along the ray against the collider grown by radius; a ray that starts inside does not hit.
        internal static bool Cast(Collider c, Ray ray, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            float t = 0f, d = c.Distance(ray.origin) - radius;
            if (d < 0f) return false;
            // The trace stops after 256 steps, so a far or grazing ray can miss a collider that
            // Unity would report.
            for (int i = 0; i < 256 && t <= maxDistance; i++)
            {
                Vector3 p = ray.GetPoint(t);
                d = c.Distance(p) - radius;
                if (d < 1E-04f)
                {
                    Vector3 n = Normal(c, p);
                    hit = new RaycastHit { m_Collider = c, distance = t, normal = n, point = p - n * (radius + d) };
                    return true;
                }
                t += d;
            }
            return false;
        }

        static RaycastHit[] CastAll(Ray ray, float radius, float maxDistance, int mask, QueryTriggerInteraction q)
        {
            var list = new List<RaycastHit>();
            foreach (var c in Active(mask, q)) if (Cast(c, ray, radius, maxDistance, out var h)) list.Add(h);
            return list.OrderBy(h => h.distance).ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var all = CastAll(ray, 0f, maxDistance, layerMask, q);
            hitInfo = all.Length > 0 ? all[0] : default(RaycastHit);
            return all.Length > 0;
        }
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray, out _, maxDistance, layerMask, q);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, q);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Raycast(new Ray(origin, direction), out _, maxDistance, layerMask, q);
        /// <summary>
        /// Hits come back sorted by distance here; Unity gives them in no set order.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => CastAll(ray, 0f, maxDistance, layerMask, q);
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => CastAll(new Ray(origin, direction), 0f, maxDistance, layerMask, q);

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var all = CastAll(ray, radius, maxDistance, layerMask, q);
            hitInfo = all.Length > 0 ? all[0] : default(RaycastHit);
            return all.Length > 0;
        }
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => SphereCast(new Ray(origin, direction), radius, out hitInfo, maxDistance, layerMask, q);
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => CastAll(ray, radius, maxDistance, layerMask, q);
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => CastAll(new Ray(origin, direction), radius, maxDistance, layerMask, q);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Active(layerMask, q).Where(c => c.Distance(position) <= radius).ToArray();
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Active(layerMask, q).Any(c => c.Distance(position) <= radius);

        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
        {
            long k = Pair(a.GetInstanceID(), b.GetInstanceID());
            if (ignore) s_ignoredPairs.Add(k); else s_ignoredPairs.Remove(k);
        }
        public static bool GetIgnoreCollision(Collider a, Collider b) => s_ignoredPairs.Contains(Pair(a.GetInstanceID(), b.GetInstanceID()));

        static Dictionary<long, (Collider, Collider)> s_touching = new Dictionary<long, (Collider, Collider)>();

        // Once a frame after the fixed steps: two enabled colliders of active objects, one a trigger and one with a Rigidbody,
        // get OnTriggerEnter(other) when their bounds start to overlap, OnTriggerStay while they do, OnTriggerExit when they part.
        internal static void DispatchTriggers()
        {
            var all = Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToArray();
            var now = new Dictionary<long, (Collider, Collider)>();
            var events = new List<(Collider, Collider, string)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (!(a.isTrigger || b.isTrigger)) continue;
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    // Rigidbody.detectCollisions is not checked here; in Unity, a body with it
                    // turned off gets no trigger messages.
                    if ((ra == null && rb == null) || (ra != null && ra == rb)) continue;
                    long k = Pair(a.GetInstanceID(), b.GetInstanceID());
                    if (s_ignoredPairs.Contains(k) || !a.bounds.Intersects(b.bounds)) continue;
                    now[k] = (a, b);
                    events.Add((a, b, s_touching.ContainsKey(k) ? "OnTriggerStay" : "OnTriggerEnter"));
                }
            foreach (var kv in s_touching)
                if (!now.ContainsKey(kv.Key) && kv.Value.Item1 && kv.Value.Item2) events.Add((kv.Value.Item1, kv.Value.Item2, "OnTriggerExit"));
            s_touching = now;
            foreach (var (a, b, message) in events)
            {
                if (a) a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
                if (b && a) b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
