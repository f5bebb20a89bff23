// Stand-in for the Unity engine: box, sphere and terrain colliders, rigidbodies, character
// controllers and the queries against them. Written from what the game's scripts call; not
// Unity's code. Nothing is simulated: bodies only keep the velocity that forces give them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider?.transform;
    }

    /// <summary>
    /// Shapes are oriented boxes and spheres in world space. A ray that starts inside a collider
    /// does not hit it.
    /// </summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        internal virtual bool HasShape => false;
        internal virtual bool IsSphere => false;
        internal virtual Vector3 WorldCenter => transform.position;
        internal virtual float WorldRadius => 0f;
        internal virtual Vector3 HalfExtents => Vector3.zero;
        internal virtual Quaternion Orientation => transform.rotation;

        internal Vector3 ClosestPoint(Vector3 p)
        {
            if (IsSphere)
            {
                Vector3 d = p - WorldCenter;
                return d.magnitude <= WorldRadius ? p : WorldCenter + d.normalized * WorldRadius;
            }
            Quaternion inv = Quaternion.Inverse(Orientation);
            Vector3 local = inv * (p - WorldCenter), h = HalfExtents;
            local = new Vector3(Mathf.Clamp(local.x, -h.x, h.x), Mathf.Clamp(local.y, -h.y, h.y), Mathf.Clamp(local.z, -h.z, h.z));
            return WorldCenter + Orientation * local;
        }

        internal bool Contains(Vector3 p) => (ClosestPoint(p) - p).sqrMagnitude < 1e-10f;

        internal bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f; normal = Vector3.zero;
            if (Contains(origin)) return false;
            if (IsSphere)
            {
                Vector3 m = origin - WorldCenter;
                float b = Vector3.Dot(m, direction), c = m.sqrMagnitude - WorldRadius * WorldRadius, disc = b * b - c;
                if (disc < 0) return false;
                distance = -b - (float)Math.Sqrt(disc);
                if (distance < 0 || distance > maxDistance) return false;
                normal = (origin + direction * distance - WorldCenter).normalized;
                return true;
            }
            Quaternion inv = Quaternion.Inverse(Orientation);
            Vector3 o = inv * (origin - WorldCenter), d = inv * direction, h = HalfExtents;
            float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, hh = { h.x, h.y, h.z };
            float tMin = 0f, tMax = maxDistance;
            int axis = -1;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dd[i]) < 1e-8f)
                {
                    if (oo[i] < -hh[i] || oo[i] > hh[i]) return false;
                    continue;
                }
                float t1 = (-hh[i] - oo[i]) / dd[i], t2 = (hh[i] - oo[i]) / dd[i];
                float s = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; s = 1f; }
                if (t1 > tMin) { tMin = t1; axis = i; sign = s; }
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            distance = tMin;
            Vector3 n = axis == 0 ? new Vector3(sign, 0, 0) : axis == 1 ? new Vector3(0, sign, 0) : new Vector3(0, 0, sign);
            normal = Orientation * n;
            return true;
        }

        internal bool Overlaps(Collider other)
        {
            if (IsSphere) return (other.ClosestPoint(WorldCenter) - WorldCenter).magnitude <= WorldRadius;
            if (other.IsSphere) return other.Overlaps(this);
            return BoxesOverlap(this, other);
        }

        static bool BoxesOverlap(Collider a, Collider b)
        {
            Vector3[] ax = { a.Orientation * Vector3.right, a.Orientation * Vector3.up, a.Orientation * Vector3.forward };
            Vector3[] bx = { b.Orientation * Vector3.right, b.Orientation * Vector3.up, b.Orientation * Vector3.forward };
            float[] ah = { a.HalfExtents.x, a.HalfExtents.y, a.HalfExtents.z }, bh = { b.HalfExtents.x, b.HalfExtents.y, b.HalfExtents.z };
            Vector3 t = b.WorldCenter - a.WorldCenter;
            List<Vector3> axes = new List<Vector3>(ax.Concat(bx));
            foreach (Vector3 u in ax)
                foreach (Vector3 v in bx)
                    axes.Add(Vector3.Cross(u, v));
            foreach (Vector3 l in axes)
            {
                if (l.sqrMagnitude < 1e-8f) continue;
                float ra = 0f, rb = 0f;
                for (int i = 0; i < 3; i++)
                {
                    ra += ah[i] * Math.Abs(Vector3.Dot(ax[i], l));
                    rb += bh[i] * Math.Abs(Vector3.Dot(bx[i], l));
                }
                if (Math.Abs(Vector3.Dot(t, l)) > ra + rb) return false;
            }
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override bool HasShape => true;
        internal override Vector3 WorldCenter => transform.TransformPoint(center);
        internal override Vector3 HalfExtents
        {
            get { Vector3 s = Vector3.Scale(size, transform.lossyScale) * 0.5f; return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)); }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override bool HasShape => true;
        internal override bool IsSphere => true;
        internal override Vector3 WorldCenter => transform.TransformPoint(center);
        internal override float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
        }
    }

    /// <summary>The flat ground of its terrain data, level with the terrain's position.</summary>
    public class TerrainCollider : Collider
    {
        public TerrainData terrainData { get; set; }

        internal override bool HasShape => terrainData != null;
        /// <summary>
        /// The box's top face is level with the terrain's position and it reaches one unit below.
        /// Unity's terrain collider follows the heightmap, which this stub ignores.
        /// </summary>
        internal override Vector3 WorldCenter => transform.position + new Vector3(terrainData.size.x / 2, -0.5f, terrainData.size.z / 2);
        internal override Vector3 HalfExtents => new Vector3(terrainData.size.x / 2, 0.5f, terrainData.size.z / 2);
        internal override Quaternion Orientation => Quaternion.identity;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }

        /// <summary>
        /// Pushes a body of mass 1 away from the explosion for one physics step, with the force
        /// falling off linearly to nothing at the radius; a body beyond the radius is left alone.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f)
        {
            Vector3 centre = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 away = transform.position - centre;
            float distance = away.magnitude;
            if (explosionRadius > 0 && distance > explosionRadius) return;
            float force = explosionRadius > 0 ? explosionForce * (1f - distance / explosionRadius) : explosionForce;
            velocity += (distance > 1e-5f ? away / distance : Vector3.up) * force * Time.fixedDeltaTime;
        }
    }

    /// <summary>Moves its transform by what it is given; there is nothing to collide with.</summary>
    public class CharacterController : Collider
    {
        public void Move(Vector3 motion) => transform.position += motion;

        /// <summary>Moves along the ground at the given speed; its y is ignored.</summary>
        public bool SimpleMove(Vector3 speed)
        {
            // Unity's SimpleMove also applies gravity and returns whether the controller is
            // grounded. Here y never changes and the result is always true.
            transform.position += new Vector3(speed.x, 0, speed.z) * Time.deltaTime;
            return true;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = -1;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        static IEnumerable<Collider> Colliders(int layerMask) => Host.ActiveColliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0);

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector3 dir = direction.normalized;
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(layerMask))
                if (c.Raycast(origin, dir, maxDistance, out float d, out Vector3 n))
                    hits.Add(new RaycastHit { collider = c, distance = d, point = origin + dir * d, normal = n });
            return hits.ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(origin, direction, maxDistance, layerMask);
            hitInfo = hits.OrderBy(h => h.distance).FirstOrDefault();
            return hits.Length > 0;
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
            => RaycastAll(start, end - start, (end - start).magnitude, layerMask).Length > 0;

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
            => Colliders(layerMask).Where(c => (c.ClosestPoint(position) - position).magnitude <= radius).ToArray();

        /// <summary>
        /// Sweeps a sphere along direction; colliders it overlaps at the start are hit at distance 0.
        /// </summary>
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector3 dir = direction.normalized;
            float step = Math.Max(radius * 0.5f, 0.01f);
            // An infinite maxDistance makes the length 0 here, so only colliders overlapping the
            // start are found, while Unity sweeps the whole way. The sweep is sampled at steps of
            // half the radius, at least 0.01, rather than swept continuously as in Unity. So a
            // distance is a multiple of that step, and a thin collider between two samples can be
            // missed.
            float length = dir == Vector3.zero || float.IsInfinity(maxDistance) ? 0f : maxDistance;
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(layerMask))
            {
                for (float d = 0f; d <= length; d += step)
                {
                    Vector3 p = origin + dir * d;
                    Vector3 closest = c.ClosestPoint(p);
                    if ((closest - p).magnitude <= radius)
                    {
                        // For a hit after the start, the normal is still -dir and the point is the
                        // collider point closest to the sampled centre. Unity gives the surface
                        // normal and the contact point at the exact sweep distance.
                        hits.Add(new RaycastHit { collider = c, distance = d, point = d == 0f ? Vector3.zero : closest, normal = -dir });
                        break;
                    }
                }
            }
            return hits.ToArray();
        }
    }
}
