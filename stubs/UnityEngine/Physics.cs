// Stand-in for Unity's physics: box and sphere colliders placed by their transforms, rigidbodies as
// plain state, raycasts against the colliders, and once per frame (the physics step) the
// trigger/collision messages, then non-kinematic rigidbodies pushed out of the solid colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float d;
            if (!Intersect(ray, out d) || d > maxDistance) return false;
            hitInfo = new RaycastHit(this, ray.origin + ray.direction * d, d);
            return true;
        }

        internal bool Active { get { return this && enabled && gameObject.activeInHierarchy; } }

        internal Rigidbody Body()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                Rigidbody r = t.GetComponent<Rigidbody>();
                if (!ReferenceEquals(r, null)) return r;
            }
            return null;
        }

        // A plain Collider is a unit box, as a BoxCollider with its defaults.
        internal virtual void LocalBox(out Vector3 center, out Vector3 size)
        {
            center = Vector3.zero;
            size = Vector3.one;
        }

        // World-aligned box around the collider's corners placed by its transform.
        internal virtual void WorldBox(out Vector3 min, out Vector3 max)
        {
            Vector3 c, s;
            LocalBox(out c, out s);
            Vector3 wc = transform.TransformPoint(c);
            Quaternion r = transform.rotation;
            Vector3 ls = transform.lossyScale;
            min = wc;
            max = wc;
            for (int i = 0; i < 8; i++)
            {
                Vector3 p = wc + r * new Vector3(
                    ((i & 1) == 0 ? -0.5f : 0.5f) * s.x * ls.x,
                    ((i & 2) == 0 ? -0.5f : 0.5f) * s.y * ls.y,
                    ((i & 4) == 0 ? -0.5f : 0.5f) * s.z * ls.z);
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
        }

        // Distance along the ray to where it enters the collider; a ray starting inside misses.
        internal virtual bool Intersect(Ray ray, out float distance)
        {
            Vector3 min, max;
            WorldBox(out min, out max);
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { min.x, min.y, min.z };
            float[] hi = { max.x, max.y, max.z };
            float enter = float.MinValue, exit = float.MaxValue;
            distance = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            if (enter < 0f || enter > exit) return false;
            distance = enter;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override void LocalBox(out Vector3 center, out Vector3 size)
        {
            center = this.center;
            size = this.size;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        internal void World(out Vector3 c, out float r)
        {
            c = transform.TransformPoint(center);
            Vector3 s = transform.lossyScale;
            r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
        }

        internal override void WorldBox(out Vector3 min, out Vector3 max)
        {
            Vector3 c;
            float r;
            World(out c, out r);
            min = new Vector3(c.x - r, c.y - r, c.z - r);
            max = new Vector3(c.x + r, c.y + r, c.z + r);
        }

        internal override bool Intersect(Ray ray, out float distance)
        {
            Vector3 c;
            float r;
            World(out c, out r);
            Vector3 m = ray.origin - c;
            Vector3 d = ray.direction;
            float b = m.x * d.x + m.y * d.y + m.z * d.z;
            float q = m.sqrMagnitude - r * r;
            distance = 0f;
            if (q <= 0f) return false;
            float disc = b * b - q;
            if (b > 0f || disc < 0f) return false;
            distance = -b - (float)Math.Sqrt(disc);
            return true;
        }
    }

    /// <summary>
    /// useGravity and constraints are only stored: nothing here pulls a body down or freezes its
    /// axes, whereas Unity's physics applies both.
    /// </summary>
    public class Rigidbody : Component
    {
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeRotation = 112
    }

    /// <summary>
    /// No normal is recorded for a hit, unlike Unity's RaycastHit.
    /// </summary>
    public struct RaycastHit
    {
        Collider hitCollider;

        internal RaycastHit(Collider collider, Vector3 point, float distance)
        {
            hitCollider = collider;
            this.point = point;
            this.distance = distance;
        }

        public Vector3 point;
        public float distance;

        public Collider collider { get { return hitCollider; } }

        // The rigidbody's transform when the collider has one, else the collider's.
        public Transform transform
        {
            get
            {
                if (hitCollider == null) return null;
                Rigidbody body = hitCollider.Body();
                return body != null ? body.transform : hitCollider.transform;
            }
        }
    }

    /// <summary>
    /// Holds only the other collider, with no contact points, impulse or relative velocity as
    /// Unity's Collision has.
    /// </summary>
    public class Collision
    {
        internal Collision(Collider other)
        {
            collider = other;
        }

        public Collider collider { get; private set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public struct LayerMask
    {
        int mask;

        public int value { get { return mask; } set { mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.mask; }

        public static implicit operator LayerMask(int intVal) { return new LayerMask { mask = intVal }; }

        // Unity's built-in layers and the game's own ("MainPlayer" is taken as the first user layer).
        public static int NameToLayer(string layerName)
        {
            // A fixed table: any other name, Unity's built-in "UI" layer 5 among them, gives -1
            // here, whereas Unity reads the project's layer names.
            switch (layerName)
            {
                case "Default": return 0;
                case "TransparentFX": return 1;
                case "Ignore Raycast": return 2;
                case "Water": return 4;
                case "MainPlayer": return 8;
                default: return -1;
            }
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        // Pairs touching at the end of the last update, and whether each is a trigger pair.
        static Dictionary<Tuple<int, int>, Contact> touching = new Dictionary<Tuple<int, int>, Contact>();

        class Contact
        {
            public Collider a, b;
            public bool trigger;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Collider c in ActiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                RaycastHit hit;
                if (c.Raycast(ray, out hit, distance) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        static List<Collider> ActiveColliders()
        {
            var list = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.enabled) list.Add(c);
            return list;
        }

        // Where a collider stands this frame: its world box, and its sphere if it is one.
        class Shape
        {
            public Collider collider;
            public Rigidbody body;
            public Vector3 min, max, center;
            public float radius = -1f;

            public Shape(Collider c)
            {
                collider = c;
                body = c.Body();
                c.WorldBox(out min, out max);
                if (c is SphereCollider) ((SphereCollider)c).World(out center, out radius);
            }

            public bool Overlaps(Shape o)
            {
                if (radius >= 0f && o.radius >= 0f) return (center - o.center).magnitude <= radius + o.radius;
                if (o.radius >= 0f) return o.Overlaps(this);
                if (radius >= 0f)
                {
                    Vector3 p = new Vector3(Mathf.Clamp(center.x, o.min.x, o.max.x), Mathf.Clamp(center.y, o.min.y, o.max.y), Mathf.Clamp(center.z, o.min.z, o.max.z));
                    return (p - center).magnitude <= radius;
                }
                // Boxes are compared by their world-aligned bounds, so a rotated box overlaps more
                // than its own volume; Unity tests the oriented box.
                return min.x <= o.max.x && o.min.x <= max.x && min.y <= o.max.y && o.min.y <= max.y
                    && min.z <= o.max.z && o.min.z <= max.z;
            }

            // The shortest move that takes this shape out of o, zero when they only touch or are
            // apart: along the centres' line for two spheres, from the nearest point for a sphere
            // whose centre is outside a box, else out through the nearest face of the boxes.
            public Vector3 Out(Shape o)
            {
                if (radius < 0f && o.radius >= 0f) return -o.Out(this);
                if (radius >= 0f)
                {
                    Vector3 d = center - (o.radius >= 0f ? o.center : new Vector3(Mathf.Clamp(center.x, o.min.x, o.max.x), Mathf.Clamp(center.y, o.min.y, o.max.y), Mathf.Clamp(center.z, o.min.z, o.max.z)));
                    float dist = d.magnitude, depth = radius + Math.Max(o.radius, 0f) - dist;
                    if (depth <= 0f) return Vector3.zero;
                    if (dist > 0f) return d / dist * depth;
                }
                // How far this box would go back or on along each axis to clear o's box.
                float[] back = { max.x - o.min.x, max.y - o.min.y, max.z - o.min.z };
                float[] on = { o.max.x - min.x, o.max.y - min.y, o.max.z - min.z };
                int axis = 0;
                for (int i = 0; i < 3; i++)
                {
                    if (back[i] <= 0f || on[i] <= 0f) return Vector3.zero;
                    if (Math.Min(back[i], on[i]) < Math.Min(back[axis], on[axis])) axis = i;
                }
                float m = back[axis] < on[axis] ? -back[axis] : on[axis];
                return new Vector3(axis == 0 ? m : 0f, axis == 1 ? m : 0f, axis == 2 ? m : 0f);
            }
        }

        // Called by the frame loop after FixedUpdate: the physics step. A pair counts when one side
        // has a rigidbody (a non-kinematic one for a collision) and the two are on different bodies;
        // the messages go out for where the game left the colliders, then the bodies are pushed out.
        internal static void Simulate()
        {
            List<Shape> all = ActiveColliders().ConvertAll(c => new Shape(c));
            var now = new Dictionary<Tuple<int, int>, Contact>();
            for (int i = 0; i < all.Count; i++)
            {
                Shape sa = all[i];
                if (ReferenceEquals(sa.body, null)) continue;
                for (int j = 0; j < all.Count; j++)
                {
                    Shape sb = all[j];
                    if (ReferenceEquals(sa.body, sb.body) || !ReferenceEquals(sb.body, null) && j < i) continue;
                    Collider a = sa.collider, b = sb.collider;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && sa.body.isKinematic && (ReferenceEquals(sb.body, null) || sb.body.isKinematic)) continue;
                    if (!sa.Overlaps(sb) || ReferenceEquals(a.gameObject, b.gameObject) || !a.Active || !b.Active) continue;
                    if (a.GetInstanceID() > b.GetInstanceID()) { Collider t = a; a = b; b = t; }
                    var key = Tuple.Create(a.GetInstanceID(), b.GetInstanceID());
                    bool before = touching.ContainsKey(key);
                    now[key] = new Contact { a = a, b = b, trigger = trigger };
                    // No OnCollisionStay is ever sent for a solid pair that keeps touching, unlike
                    // Unity, which sends it every physics step.
                    if (trigger) Notify(a, b, before ? "OnTriggerStay" : "OnTriggerEnter");
                    else if (!before) Notify(a, b, "OnCollisionEnter");
                }
            }
            foreach (var pair in touching)
            {
                if (now.ContainsKey(pair.Key)) continue;
                Notify(pair.Value.a, pair.Value.b, pair.Value.trigger ? "OnTriggerExit" : "OnCollisionExit");
            }
            touching = now;
            PushOut();
        }

        // Each non-kinematic rigidbody is moved out of the other solid colliders that its own solid
        // colliders overlap, the shortest way.
        static void PushOut()
        {
            List<Collider> solid = ActiveColliders().FindAll(c => !c.isTrigger && c.Active);
            foreach (Collider c in solid)
            {
                Rigidbody body = c.Body();
                if (ReferenceEquals(body, null) || body.isKinematic) continue;
                foreach (Collider o in solid)
                {
                    if (ReferenceEquals(o.Body(), body)) continue;
                    body.transform.position += new Shape(c).Out(new Shape(o));
                }
            }
        }

        static void Notify(Collider a, Collider b, string message)
        {
            bool collision = message.StartsWith("OnCollision");
            Send(a, message, collision ? (object)new Collision(b) : b);
            Send(b, message, collision ? (object)new Collision(a) : a);
        }

        static void Send(Collider self, string message, object arg)
        {
            GameObject go = self.gameObject;
            if (go != null && go.activeInHierarchy)
                go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        internal static void Reset()
        {
            touching.Clear();
        }
    }
}
