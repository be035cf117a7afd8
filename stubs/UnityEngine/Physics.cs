// Stand-in for Unity's physics: box and sphere colliders placed by their transforms, rigidbodies as
// plain state, raycasts against the colliders, and trigger/collision messages once per frame.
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
                if (r != null) return r;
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
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            for (int i = 0; i < 8; i++)
            {
                Vector3 p = transform.TransformPoint(new Vector3(
                    c.x + ((i & 1) == 0 ? -0.5f : 0.5f) * s.x,
                    c.y + ((i & 2) == 0 ? -0.5f : 0.5f) * s.y,
                    c.z + ((i & 4) == 0 ? -0.5f : 0.5f) * s.z));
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

        internal virtual bool Overlaps(Collider other)
        {
            if (other is SphereCollider) return other.Overlaps(this);
            Vector3 amin, amax, bmin, bmax;
            WorldBox(out amin, out amax);
            other.WorldBox(out bmin, out bmax);
            return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y
                && amin.z <= bmax.z && bmin.z <= amax.z;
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

        void World(out Vector3 c, out float r)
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

        internal override bool Overlaps(Collider other)
        {
            Vector3 c;
            float r;
            World(out c, out r);
            if (other is SphereCollider)
            {
                Vector3 oc;
                float or;
                ((SphereCollider)other).World(out oc, out or);
                return (c - oc).magnitude <= r + or;
            }
            Vector3 min, max;
            other.WorldBox(out min, out max);
            Vector3 p = new Vector3(Mathf.Clamp(c.x, min.x, max.x), Mathf.Clamp(c.y, min.y, max.y), Mathf.Clamp(c.z, min.z, max.z));
            return (p - c).magnitude <= r;
        }
    }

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
        static Dictionary<Tuple<Collider, Collider>, bool> touching = new Dictionary<Tuple<Collider, Collider>, bool>();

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

        // Called by the frame loop after FixedUpdate. A pair counts when one side has a rigidbody
        // (a non-kinematic one for a collision) and the two are on different bodies.
        internal static void UpdateTriggers()
        {
            List<Collider> all = ActiveColliders();
            var now = new Dictionary<Tuple<Collider, Collider>, bool>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (!a.Active || !b.Active) continue;
                    Rigidbody ra = a.Body(), rb = b.Body();
                    if (ra == null && rb == null) continue;
                    if (ra == rb || a.gameObject == b.gameObject) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && !(ra != null && !ra.isKinematic) && !(rb != null && !rb.isKinematic)) continue;
                    if (!a.Overlaps(b)) continue;
                    if (a.GetInstanceID() > b.GetInstanceID()) { Collider t = a; a = b; b = t; }
                    var key = Tuple.Create(a, b);
                    bool before = touching.ContainsKey(key);
                    now[key] = trigger;
                    if (trigger) Notify(a, b, before ? "OnTriggerStay" : "OnTriggerEnter");
                    else if (!before) Notify(a, b, "OnCollisionEnter");
                }
            }
            foreach (var pair in touching)
            {
                if (now.ContainsKey(pair.Key)) continue;
                Notify(pair.Key.Item1, pair.Key.Item2, pair.Value ? "OnTriggerExit" : "OnCollisionExit");
            }
            touching = now;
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
