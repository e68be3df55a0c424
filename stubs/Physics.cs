// Stand-in for UnityEngine's physics: colliders, CharacterController, Rigidbody, Physics.Raycast
// and trigger messages, plain shapes with real ray math.

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    [System.Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.value = intVal;
            return mask;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;

        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }
    }

    public class Collider : Component
    {
        private bool m_Enabled = true;

        public bool isTrigger;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        // Ray against the shape; dir is normalized. distance is along dir.
        internal virtual bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }

        internal virtual bool Contains(Vector3 point)
        {
            return false;
        }

        // A vertical capsule: segment from bottom to top sphere centres, and a radius.
        internal static bool RaycastCapsule(Vector3 origin, Vector3 dir, float maxDistance, Vector3 bottom, Vector3 top, float radius, out float distance, out Vector3 normal)
        {
            distance = Mathf.Infinity;
            normal = Vector3.zero;
            bool found = false;

            // Side: infinite vertical cylinder in x,z, limited to the segment's height range.
            float ox = origin.x - bottom.x;
            float oz = origin.z - bottom.z;
            float a = dir.x * dir.x + dir.z * dir.z;
            if (a > 1e-12f)
            {
                float b = 2f * (ox * dir.x + oz * dir.z);
                float c = ox * ox + oz * oz - radius * radius;
                float disc = b * b - 4f * a * c;
                if (disc >= 0f)
                {
                    float t = (-b - Mathf.Sqrt(disc)) / (2f * a);
                    if (t >= 0f && t <= maxDistance)
                    {
                        float y = origin.y + dir.y * t;
                        if (y >= bottom.y && y <= top.y)
                        {
                            distance = t;
                            Vector3 p = origin + dir * t;
                            normal = new Vector3(p.x - bottom.x, 0f, p.z - bottom.z).normalized;
                            found = true;
                        }
                    }
                }
            }

            // Caps: the two spheres.
            float ts;
            Vector3 ns;
            if (RaycastSphere(origin, dir, maxDistance, bottom, radius, out ts, out ns) && ts < distance)
            {
                distance = ts;
                normal = ns;
                found = true;
            }
            if (RaycastSphere(origin, dir, maxDistance, top, radius, out ts, out ns) && ts < distance)
            {
                distance = ts;
                normal = ns;
                found = true;
            }

            if (!found)
            {
                distance = 0f;
            }
            return found;
        }

        internal static bool RaycastSphere(Vector3 origin, Vector3 dir, float maxDistance, Vector3 centre, float radius, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 oc = origin - centre;
            float b = Vector3.Dot(oc, dir);
            float c = Vector3.Dot(oc, oc) - radius * radius;
            float disc = b * b - c;
            if (disc < 0f)
            {
                return false;
            }
            float t = -b - Mathf.Sqrt(disc);
            if (t < 0f || t > maxDistance)
            {
                return false;
            }
            distance = t;
            normal = (origin + dir * t - centre).normalized;
            return true;
        }

        internal static bool CapsuleContains(Vector3 point, Vector3 bottom, Vector3 top, float radius)
        {
            float y = Mathf.Clamp(point.y, bottom.y, top.y);
            Vector3 nearest = new Vector3(bottom.x, y, bottom.z);
            Vector3 d = point - nearest;
            return Vector3.Dot(d, d) <= radius * radius;
        }

        internal static float Axis(Vector3 v, int axis)
        {
            return axis == 0 ? v.x : (axis == 1 ? v.y : v.z);
        }

        // Clips a ray to an axis-aligned box: where it enters and leaves within maxDistance, and the
        // normal of the face it enters by (zero when the origin is inside the box).
        internal static bool ClipToBox(Vector3 origin, Vector3 dir, Vector3 min, Vector3 max, float maxDistance, out float tEnter, out float tExit, out Vector3 enterNormal)
        {
            tEnter = 0f;
            tExit = maxDistance;
            enterNormal = Vector3.zero;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = Axis(origin, axis);
                float d = Axis(dir, axis);
                float lo = Axis(min, axis);
                float hi = Axis(max, axis);
                if (Mathf.Abs(d) < 1e-12f)
                {
                    if (o < lo || o > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - o) / d;
                float t2 = (hi - o) / d;
                float sign = -1f;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                    sign = 1f;
                }
                if (t1 > tEnter)
                {
                    tEnter = t1;
                    enterNormal = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
                }
                if (t2 < tExit)
                {
                    tExit = t2;
                }
                if (tEnter > tExit)
                {
                    return false;
                }
            }
            return true;
        }

        // Sphere centres and radius of a vertical capsule on a transform (radius scaled by the larger
        // horizontal scale, height by the vertical one).
        internal static void CapsuleShape(Transform t, Vector3 center, float radius, float height, out Vector3 bottom, out Vector3 top, out float r)
        {
            Vector3 scale = t.lossyScale;
            r = radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.z));
            float h = height * Mathf.Abs(scale.y);
            float half = Mathf.Max(h * 0.5f - r, 0f);
            Vector3 c = t.position + Vector3.Scale(center, scale);
            bottom = new Vector3(c.x, c.y - half, c.z);
            top = new Vector3(c.x, c.y + half, c.z);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// The box stays axis-aligned because only position and lossy scale are used, not rotation,
        /// unlike Unity, which turns a BoxCollider with its transform.
        /// </summary>
        private void GetBox(out Vector3 min, out Vector3 max)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 c = transform.position + Vector3.Scale(center, scale);
            Vector3 s = Vector3.Scale(size, scale);
            Vector3 half = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)) * 0.5f;
            min = c - half;
            max = c + half;
        }

        internal override bool Contains(Vector3 point)
        {
            Vector3 min;
            Vector3 max;
            GetBox(out min, out max);
            return point.x >= min.x && point.x <= max.x
                && point.y >= min.y && point.y <= max.y
                && point.z >= min.z && point.z <= max.z;
        }

        internal override bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            Vector3 min;
            Vector3 max;
            GetBox(out min, out max);
            float tExit;
            // A ray whose origin is inside (or on) the box enters by no face and misses it.
            return ClipToBox(origin, dir, min, max, maxDistance, out distance, out tExit, out normal) && normal != Vector3.zero;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;

        /// <summary>
        /// The capsule is always vertical and ignores rotation, unlike Unity, where a
        /// CapsuleCollider has a direction axis and rotates with its transform.
        /// </summary>
        internal override bool Contains(Vector3 point)
        {
            Vector3 bottom;
            Vector3 top;
            float r;
            CapsuleShape(transform, center, radius, height, out bottom, out top, out r);
            return CapsuleContains(point, bottom, top, r);
        }

        internal override bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            Vector3 bottom;
            Vector3 top;
            float r;
            CapsuleShape(transform, center, radius, height, out bottom, out top, out r);
            return RaycastCapsule(origin, dir, maxDistance, bottom, top, r, out distance, out normal);
        }
    }

    public class TerrainCollider : Collider
    {
        // A heightfield has no inside.
        internal override bool Contains(Vector3 point)
        {
            return false;
        }

        internal override bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Terrain terrain = GetComponent<Terrain>();
            if (terrain == null || terrain.terrainData == null)
            {
                return false;
            }
            TerrainData data = terrain.terrainData;
            Vector3 pos = terrain.transform.position;
            Vector3 size = data.size;
            int res = data.heightmapResolution;
            if (res < 2 || size.x <= 0f || size.z <= 0f)
            {
                return false;
            }

            // Clip the ray to the box that holds the heightfield.
            const float margin = 0.01f;
            Vector3 min = new Vector3(pos.x, pos.y - margin, pos.z);
            Vector3 max = new Vector3(pos.x + size.x, pos.y + Mathf.Max(size.y, 0f) + margin, pos.z + size.z);
            float tEnter;
            float tExit;
            Vector3 face;
            if (!ClipToBox(origin, dir, min, max, maxDistance, out tEnter, out tExit, out face))
            {
                return false;
            }

            // March in steps of about half a heightmap cell, then refine by bisection.
            float cell = Mathf.Min(size.x, size.z) / (res - 1);
            float step = Mathf.Max(cell * 0.5f, 1e-4f);
            float prevT = tEnter;
            float prevF = HeightAbove(terrain, origin + dir * prevT);
            if (prevF == 0f)
            {
                return Finish(terrain, origin, dir, prevT, prevF, out distance, out normal);
            }
            bool done = false;
            while (!done)
            {
                float t = prevT + step;
                if (t >= tExit)
                {
                    t = tExit;
                    done = true;
                }
                float f = HeightAbove(terrain, origin + dir * t);
                if (f == 0f || (f < 0f) != (prevF < 0f))
                {
                    float lo = prevT;
                    float hi = t;
                    float fLo = prevF;
                    if (f != 0f)
                    {
                        for (int i = 0; i < 40; i++)
                        {
                            float mid = (lo + hi) * 0.5f;
                            float fm = HeightAbove(terrain, origin + dir * mid);
                            if ((fm < 0f) == (fLo < 0f) && fm != 0f)
                            {
                                lo = mid;
                                fLo = fm;
                            }
                            else
                            {
                                hi = mid;
                            }
                        }
                    }
                    return Finish(terrain, origin, dir, hi, prevF, out distance, out normal);
                }
                prevT = t;
                prevF = f;
            }
            return false;
        }

        private static bool Finish(Terrain terrain, Vector3 origin, Vector3 dir, float t, float startSide, out float distance, out Vector3 normal)
        {
            distance = t;
            Vector3 p = origin + dir * t;
            normal = terrain.NormalAt(p);
            if (startSide < 0f)
            {
                // Hit from below the surface.
                normal = -normal;
            }
            return true;
        }

        private static float HeightAbove(Terrain terrain, Vector3 p)
        {
            return p.y - (terrain.transform.position.y + terrain.SampleHeight(p));
        }
    }

    // A vertical capsule that Move keeps on the ground.
    public class CharacterController : CapsuleCollider
    {
        private bool m_IsGrounded;
        private Vector3 m_Velocity;

        public bool isGrounded
        {
            get { return m_IsGrounded; }
        }

        public Vector3 velocity
        {
            get { return m_Velocity; }
        }

        /// <summary>
        /// Move only lifts the capsule's bottom to the active terrain's height at the new position.
        /// It never sets Sides or Above, and other colliders, slope limit, step offset and skin
        /// width play no part, unlike Unity, which sweeps the controller against all colliders.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            Transform t = transform;
            Vector3 before = t.position;
            Vector3 after = before + motion;
            CollisionFlags flags = CollisionFlags.None;

            Terrain terrain = Terrain.activeTerrain;
            if (terrain != null && terrain.terrainData != null)
            {
                float ground = terrain.GetPosition().y + terrain.SampleHeight(after);
                Vector3 scale = t.lossyScale;
                float offset = center.y * scale.y - height * Mathf.Abs(scale.y) * 0.5f;
                float bottom = after.y + offset;
                if (bottom < ground)
                {
                    after.y = ground - offset;
                    flags |= CollisionFlags.Below;
                }
                else if (motion.y <= 0f && bottom - ground <= 0.01f)
                {
                    flags |= CollisionFlags.Below;
                }
            }

            t.position = after;
            m_IsGrounded = (flags & CollisionFlags.Below) != 0;
            m_Velocity = Time.deltaTime > 0f ? (after - before) / Time.deltaTime : Vector3.zero;
            return flags;
        }

        internal Vector3 CentrePoint
        {
            get { return transform.position + center; }
        }

    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// Nothing here applies gravity or moves the object by its velocity, unlike Unity, whose
        /// simulation moves a Rigidbody each physics step.
        /// </summary>
        public Vector3 velocity = Vector3.zero;
        public float mass = 1f;

        public void AddForce(Vector3 force)
        {
            AddForce(force, ForceMode.Force);
        }

        /// <summary>
        /// The change goes into velocity at once, scaled by Time.deltaTime for Force and
        /// Acceleration, unlike Unity, which applies forces during its next physics step over the
        /// fixed timestep.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Impulse:
                    velocity += force / m;
                    break;
                case ForceMode.VelocityChange:
                    velocity += force;
                    break;
                case ForceMode.Acceleration:
                    velocity += force * Time.deltaTime;
                    break;
                default:
                    velocity += force * Time.deltaTime / m;
                    break;
            }
        }
    }

    public static class Physics
    {
        /// <summary>
        /// The value -1 keeps every layer, including Ignore Raycast, unlike Unity, where this
        /// constant is -5 and leaves out layer 2.
        /// </summary>
        public const int DefaultRaycastLayers = -1;

        // Controller/trigger pairs that were touching at the last UpdateTriggers, in order.
        private static System.Collections.Generic.List<(CharacterController, Collider)> s_Pairs =
            new System.Collections.Generic.List<(CharacterController, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            return Cast(origin, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Cast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(origin, direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            RaycastHit hitInfo;
            return Cast(origin, direction, out hitInfo, maxDistance, layerMask);
        }

        private static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float length = direction.magnitude;
            if (length < 1e-12f || !(maxDistance >= 0f))
            {
                return false;
            }
            Vector3 dir = direction / length;
            bool found = false;
            float best = maxDistance;
            foreach (Collider c in Host.Active<Collider>())
            {
                // Triggers are always skipped, unlike Unity, where Physics.queriesHitTriggers is
                // true by default so raycasts hit triggers.
                if (!c.enabled || c.isTrigger)
                {
                    continue;
                }
                int layer = c.gameObject.layer;
                if ((layerMask & (1 << layer)) == 0)
                {
                    continue;
                }
                if (c.Contains(origin))
                {
                    continue;
                }
                float distance;
                Vector3 normal;
                if (c.Raycast(origin, dir, best, out distance, out normal) && distance <= best)
                {
                    if (!found || distance < best)
                    {
                        best = distance;
                        hitInfo.distance = distance;
                        hitInfo.point = origin + dir * distance;
                        hitInfo.normal = normal;
                        hitInfo.collider = c;
                        found = true;
                    }
                }
            }
            return found;
        }

        // Once per frame: OnTriggerEnter/Stay/Exit for character controllers whose centre is inside
        // an enabled trigger collider.
        internal static void UpdateTriggers()
        {
            // A pair counts only when the controller's centre point lies inside a trigger, and
            // messages go only to the controller's object, unlike Unity, which tests shape overlap
            // and sends trigger messages to both objects.
            var current = new System.Collections.Generic.List<(CharacterController, Collider)>();
            var triggers = new System.Collections.Generic.List<Collider>();
            foreach (Collider c in Host.Active<Collider>())
            {
                if (c.enabled && c.isTrigger)
                {
                    triggers.Add(c);
                }
            }
            if (triggers.Count > 0)
            {
                foreach (CharacterController cc in Host.Active<CharacterController>())
                {
                    if (!cc.enabled)
                    {
                        continue;
                    }
                    Vector3 centre = cc.CentrePoint;
                    foreach (Collider trigger in triggers)
                    {
                        if (trigger == cc || trigger.gameObject == cc.gameObject)
                        {
                            continue;
                        }
                        if (trigger.Contains(centre))
                        {
                            current.Add((cc, trigger));
                        }
                    }
                }
            }

            var previous = new System.Collections.Generic.HashSet<(CharacterController, Collider)>(s_Pairs);
            var now = new System.Collections.Generic.HashSet<(CharacterController, Collider)>(current);
            var oldPairs = s_Pairs;
            s_Pairs = current;

            foreach (var pair in oldPairs)
            {
                if (!now.Contains(pair) && pair.Item1 != null)
                {
                    Host.Send(pair.Item1.gameObject, "OnTriggerExit", pair.Item2);
                }
            }
            foreach (var pair in current)
            {
                if (pair.Item1 == null || pair.Item2 == null)
                {
                    continue;
                }
                Host.Send(pair.Item1.gameObject, previous.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter", pair.Item2);
            }

            // Forget pairs whose objects were destroyed while the messages ran.
            s_Pairs.RemoveAll(p => p.Item1 == null || p.Item2 == null);
        }

        internal static void Reset()
        {
            s_Pairs.Clear();
        }
    }
}
