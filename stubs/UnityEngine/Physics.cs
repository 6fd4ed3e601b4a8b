// Stand-in for the Unity engine (not Unity itself): plain physics. Colliders are axis-aligned
// boxes or upright capsules (a sphere is a capsule of no height) in world space; raycasts,
// character controller contacts, triggers and collisions follow the layer collision matrix.
// Nothing blocks and there is no gravity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        internal virtual Shape GetShape() { return Shape.Box(transform.position, transform.position); }

        internal bool Usable { get { return enabled && !destroyed && Engine.IsLive(gameObject) && gameObject.activeInHierarchy; } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override Shape GetShape()
        {
            Vector3 c = transform.TransformPoint(center);
            // The box comes from lossyScale and the transformed center only, so it stays
            // axis-aligned and ignores rotation, unlike Unity's BoxCollider, which turns with its
            // transform.
            Vector3 s = Vector3.Scale(size, transform.lossyScale) * 0.5f;
            s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
            return Shape.Box(c - s, c + s);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        internal override Shape GetShape()
        {
            Vector3 s = transform.lossyScale;
            float scale = Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            return Shape.Capsule(transform.TransformPoint(center), radius * scale, 0f);
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;

        internal override Shape GetShape() { return Shape.Upright(transform, center, radius, height); }
    }

    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class CharacterController : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        public float skinWidth = 0.08f;

        internal override Shape GetShape() { return Shape.Upright(transform, center, radius, height); }

        /// <summary>Moves the transform, then reports every other solid collider it touches through
        /// OnControllerColliderHit on the mover.</summary>
        public CollisionFlags Move(Vector3 motion)
        {
            // Unlike Unity's CharacterController, which stops at solid colliders and reports
            // Sides, Above or Below, this stub always moves by the full motion and returns None;
            // every solid collider within skinWidth after the move gets a hit message, touched or
            // not during the move.
            transform.position += motion;
            if (!Usable) return CollisionFlags.None;
            Shape me = GetShape();
            foreach (Collider other in Physics.AllColliders())
            {
                if (other.isTrigger || other.transform.IsChildOf(transform)) continue;
                if (Physics.GetIgnoreLayerCollision(gameObject.layer, other.gameObject.layer)) continue;
                if (Shape.Distance(me, other.GetShape()) > skinWidth) continue;
                var hit = new ControllerColliderHit(other);
                gameObject.SendMessage("OnControllerColliderHit", hit, SendMessageOptions.DontRequireReceiver);
                if (!Usable) break;
            }
            return CollisionFlags.None;
        }

        /// <summary>Moves by speed times deltaTime on the ground plane.</summary>
        public bool SimpleMove(Vector3 speed)
        {
            // Unity's SimpleMove adds gravity and returns whether the controller is grounded; this
            // stub adds no gravity and always returns true.
            Move(new Vector3(speed.x, 0f, speed.z) * Time.deltaTime);
            return true;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
    }

    public class ControllerColliderHit
    {
        internal ControllerColliderHit(Collider collider)
        {
            this.collider = collider;
            // The point is the other collider's transform position, not a contact point on its
            // surface as in Unity.
            point = collider.transform.position;
        }

        public Collider collider { get; private set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Vector3 point { get; private set; }
    }

    public class Collision
    {
        internal Collision(Collider collider) { this.collider = collider; }
        public Collider collider { get; private set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    /// <summary>A world-space axis-aligned box, or an upright capsule: the segment from (c.x, ylo, c.z)
    /// to (c.x, yhi, c.z) widened by r.</summary>
    internal struct Shape
    {
        public bool box;
        public Vector3 min, max, c;
        public float ylo, yhi, r;

        public static Shape Box(Vector3 min, Vector3 max) { return new Shape { box = true, min = min, max = max }; }

        public static Shape Capsule(Vector3 center, float radius, float halfSegment)
        {
            return new Shape { c = center, r = radius, ylo = center.y - halfSegment, yhi = center.y + halfSegment };
        }

        /// <summary>An upright capsule collider or controller in world space.</summary>
        public static Shape Upright(Transform t, Vector3 center, float radius, float height)
        {
            Vector3 s = t.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.z));
            return Capsule(t.TransformPoint(center), r, Math.Max(0f, height * Math.Abs(s.y) * 0.5f - r));
        }

        private static float Gap(float alo, float ahi, float blo, float bhi) { return Math.Max(0f, Math.Max(alo - bhi, blo - ahi)); }

        /// <summary>Distance between the surfaces; zero or less when they overlap.</summary>
        public static float Distance(Shape a, Shape b)
        {
            if (a.box && b.box)
            {
                float gx = Gap(a.min.x, a.max.x, b.min.x, b.max.x), gy = Gap(a.min.y, a.max.y, b.min.y, b.max.y), gz = Gap(a.min.z, a.max.z, b.min.z, b.max.z);
                float d = (float)Math.Sqrt(gx * gx + gy * gy + gz * gz);
                if (d > 0f) return d;
                return -Math.Min(Math.Min(a.max.x - b.min.x, b.max.x - a.min.x), Math.Min(a.max.z - b.min.z, b.max.z - a.min.z));
            }
            if (a.box) { Shape t = a; a = b; b = t; }
            float dh, dv;
            if (b.box)
            {
                float dx = Gap(a.c.x, a.c.x, b.min.x, b.max.x), dz = Gap(a.c.z, a.c.z, b.min.z, b.max.z);
                dh = (float)Math.Sqrt(dx * dx + dz * dz);
                dv = Gap(a.ylo, a.yhi, b.min.y, b.max.y);
                return (float)Math.Sqrt(dh * dh + dv * dv) - a.r;
            }
            dh = new Vector2(a.c.x - b.c.x, a.c.z - b.c.z).magnitude;
            dv = Gap(a.ylo, a.yhi, b.ylo, b.yhi);
            return (float)Math.Sqrt(dh * dh + dv * dv) - a.r - b.r;
        }

        /// <summary>Where the ray enters the shape; false when it misses or starts inside.</summary>
        public bool Raycast(Ray ray, out float t)
        {
            t = float.PositiveInfinity;
            Vector3 o = ray.origin, d = ray.direction;
            if (box)
            {
                if (o.x > min.x && o.x < max.x && o.y > min.y && o.y < max.y && o.z > min.z && o.z < max.z) return false;
                float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
                for (int axis = 0; axis < 3; axis++)
                {
                    float oa = axis == 0 ? o.x : axis == 1 ? o.y : o.z, da = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
                    float lo = axis == 0 ? min.x : axis == 1 ? min.y : min.z, hi = axis == 0 ? max.x : axis == 1 ? max.y : max.z;
                    if (Math.Abs(da) < 1e-9f)
                    {
                        if (oa < lo || oa > hi) return false;
                        continue;
                    }
                    float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                    if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                    tmin = Math.Max(tmin, t1);
                    tmax = Math.Min(tmax, t2);
                    if (tmin > tmax) return false;
                }
                if (tmin < 0f) return false;
                t = tmin;
                return true;
            }
            if (Distance(this, Capsule(o, 0f, 0f)) < 0f) return false;
            // Side of the upright cylinder.
            float a2 = d.x * d.x + d.z * d.z;
            if (a2 > 1e-12f)
            {
                float ox = o.x - c.x, oz = o.z - c.z;
                float b2 = ox * d.x + oz * d.z, c2 = ox * ox + oz * oz - r * r;
                float disc = b2 * b2 - a2 * c2;
                if (disc >= 0f)
                {
                    float tc = (-b2 - (float)Math.Sqrt(disc)) / a2;
                    float y = o.y + d.y * tc;
                    if (tc >= 0f && y >= ylo && y <= yhi) t = tc;
                }
            }
            // End caps as spheres.
            foreach (float cy in new[] { ylo, yhi })
            {
                Vector3 sc = new Vector3(c.x, cy, c.z), oc = o - sc;
                float b3 = Vector3.Dot(oc, d), c3 = oc.sqrMagnitude - r * r, disc3 = b3 * b3 - c3;
                if (disc3 < 0f) continue;
                float ts = -b3 - (float)Math.Sqrt(disc3);
                if (ts >= 0f && ts < t) t = ts;
            }
            return !float.IsPositiveInfinity(t);
        }
    }

    public static class LayerMask
    {
        /// <summary>Stands for the game's layer settings: Unity's built-in layers, then the game's own.</summary>
        private static readonly string[] _names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "floor",            // 8: ZombieCoordinator's floor mask 256
            "human",            // 9
            "wall",             // 10: blocks humans' sight
            "PathInput",        // 11: zombie handles and path markers that a press can grab
            "HammerBreakable",  // 12
            "HammerDestMarker", // 13
            "zombie",           // 14
            "awareness",        // 15: humans' awareness triggers, which report zombies only
            "DestMarker",       // 16
        };

        public static int NameToLayer(string layerName) { return Array.IndexOf(_names, layerName); }

        public static string LayerToName(int layer) { return layer >= 0 && layer < _names.Length ? _names[layer] : string.Empty; }
    }

    public static class Physics
    {
        private static readonly bool[,] _ignore = new bool[32, 32];
        private static readonly HashSet<Tuple<Collider, Collider>> _touching = new HashSet<Tuple<Collider, Collider>>();

        static Physics() { ResetLayerCollisions(); }

        /// <summary>The game's collision matrix: an awareness trigger meets zombies only, and path
        /// input handles meet nothing.</summary>
        internal static void ResetLayerCollisions()
        {
            Array.Clear(_ignore, 0, _ignore.Length);
            _touching.Clear();
            int awareness = LayerMask.NameToLayer("awareness"), zombie = LayerMask.NameToLayer("zombie"), input = LayerMask.NameToLayer("PathInput");
            for (int i = 0; i < 32; i++)
            {
                if (i != zombie) IgnoreLayerCollision(awareness, i, true);
                IgnoreLayerCollision(input, i, true);
            }
        }

        /// <summary>
        /// Private here, unlike Unity's public Physics.IgnoreLayerCollision, so scripts cannot
        /// change the matrix that ResetLayerCollisions builds.
        /// </summary>
        private static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            _ignore[layer1, layer2] = ignore;
            _ignore[layer2, layer1] = ignore;
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return _ignore[layer1, layer2]; }

        internal static IEnumerable<Collider> AllColliders()
        {
            return Engine.objects.ToArray().SelectMany(g => g.components.OfType<Collider>()).Where(c => c.Usable).ToList();
        }

        /// <summary>The nearest enabled collider of an active object in the mask (triggers included).</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = ~(1 << 2))
        {
            hitInfo = new RaycastHit();
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in AllColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (!c.GetShape().Raycast(ray, out float t) || t > best) continue;
                best = t;
                found = true;
                hitInfo = new RaycastHit { collider = c, point = ray.GetPoint(t) };
            }
            return found;
        }

        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = ~(1 << 2))
        {
            return Raycast(ray, out RaycastHit _, maxDistance, layerMask);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = ~(1 << 2))
        {
            return Linecast(start, end, out RaycastHit _, layerMask);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = ~(1 << 2))
        {
            return Raycast(new Ray(start, end - start), out hitInfo, (end - start).magnitude, layerMask);
        }

        /// <summary>Once a frame: bodies move by their velocity, then trigger and collision contacts
        /// that began or ended are reported to both objects.</summary>
        internal static void Step()
        {
            // Unlike Unity's fixed-step simulation, bodies move once a frame by velocity times
            // Time.deltaTime, with no gravity or drag, and angularVelocity is never applied.
            foreach (Rigidbody rb in Engine.objects.ToArray().SelectMany(g => g.components.OfType<Rigidbody>()).ToList())
            {
                if (!rb.isKinematic && rb.gameObject.activeInHierarchy) rb.transform.position += rb.velocity * Time.deltaTime;
            }
            List<Collider> all = AllColliders().ToList();
            var now = new HashSet<Tuple<Collider, Collider>>();
            var began = new List<Tuple<Collider, Collider>>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (a.transform.IsChildOf(b.transform) || b.transform.IsChildOf(a.transform)) continue;
                    if (GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
                    if (!Reports(a, b) || Shape.Distance(a.GetShape(), b.GetShape()) > 0f) continue;
                    var pair = Tuple.Create(a, b);
                    now.Add(pair);
                    if (!_touching.Contains(pair)) began.Add(pair);
                }
            }
            var ended = _touching.Where(p => !now.Contains(p)).ToList();
            _touching.Clear();
            _touching.UnionWith(now);
            // Only enter and exit for triggers and enter for collisions are sent; Unity's
            // OnTriggerStay, OnCollisionStay and OnCollisionExit never reach scripts here.
            foreach (var pair in ended)
            {
                if (!(pair.Item1.isTrigger || pair.Item2.isTrigger)) continue;
                Notify(pair.Item1, "OnTriggerExit", pair.Item2);
                Notify(pair.Item2, "OnTriggerExit", pair.Item1);
            }
            foreach (var pair in began)
            {
                if (pair.Item1.isTrigger || pair.Item2.isTrigger)
                {
                    Notify(pair.Item1, "OnTriggerEnter", pair.Item2);
                    Notify(pair.Item2, "OnTriggerEnter", pair.Item1);
                }
                else
                {
                    Notify(pair.Item1, "OnCollisionEnter", new Collision(pair.Item2));
                    Notify(pair.Item2, "OnCollisionEnter", new Collision(pair.Item1));
                }
            }
        }

        private static bool Moves(Collider c)
        {
            return c is CharacterController || c.attachedRigidbody != null;
        }

        /// <summary>Triggers need a controller or body on one side; collisions need a non-kinematic body.</summary>
        private static bool Reports(Collider a, Collider b)
        {
            if (a.isTrigger || b.isTrigger) return Moves(a) || Moves(b);
            Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
            return (ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic);
        }

        private static void Notify(Collider receiver, string message, object arg)
        {
            if (receiver.destroyed || !receiver.gameObject.activeInHierarchy) return;
            receiver.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
