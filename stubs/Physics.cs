// Stand-in for the Unity engine: colliders, raycasts, rigidbodies, joints and physics messages (plain).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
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
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    // A collider's shape in world space: a box, a capsule (a sphere when both ends meet) or triangles.
    internal sealed class Shape
    {
        internal const int Box = 0, Capsule = 1, Triangles = 2;
        internal int kind;
        internal Vector3 center;
        internal Vector3[] axes;
        internal float[] half;
        internal Vector3 p0, p1;
        internal float radius;
        internal Vector3[] tris;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { internal get; set; }

        /// <summary>
        /// Bounds are computed even when the collider is disabled or its object is inactive, unlike
        /// Unity, which gives an empty bounding box in those cases.
        /// </summary>
        public Bounds bounds => Geometry.BoundsOf(GetShape());

        internal Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        internal virtual Shape GetShape() => new Shape { kind = Shape.Capsule, center = transform.position, p0 = transform.position, p1 = transform.position };

        // The local box of the object's mesh, used to size a new collider as Unity does.
        internal bool MeshLocalBounds(out Vector3 center, out Vector3 size)
        {
            MeshFilter mf = GetComponent<MeshFilter>();
            Mesh mesh = mf != null ? mf.sharedMesh : null;
            bool has = mesh != null && mesh.vertices.Length > 0;
            center = has ? mesh.bounds.center : Vector3.zero;
            size = has ? mesh.bounds.size : Vector3.zero;
            return has;
        }

        internal Shape CapsuleShape(Vector3 localCenter, float r, float h, int dir)
        {
            Vector3 s = Geometry.Abs(transform.lossyScale);
            Vector3 c = transform.TransformPoint(localCenter);
            Vector3 axis = transform.rotation * Geometry.Unit(dir);
            float along = Geometry.Comp(s, dir);
            float across = Math.Max(Geometry.Comp(s, (dir + 1) % 3), Geometry.Comp(s, (dir + 2) % 3));
            float radiusW = r * across;
            float halfLen = Math.Max(0f, h * along * 0.5f - radiusW);
            return new Shape { kind = Shape.Capsule, center = c, p0 = c - axis * halfLen, p1 = c + axis * halfLen, radius = radiusW };
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; internal set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override void OnAdded()
        {
            base.OnAdded();
            Vector3 c, s;
            if (MeshLocalBounds(out c, out s))
            {
                center = c;
                size = s;
            }
        }

        internal override Shape GetShape()
        {
            Vector3 s = Geometry.Abs(transform.lossyScale);
            Quaternion r = transform.rotation;
            Vector3 sz = Geometry.Abs(size);
            return new Shape
            {
                kind = Shape.Box,
                center = transform.TransformPoint(center),
                axes = new[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward },
                half = new[] { sz.x * s.x * 0.5f, sz.y * s.y * 0.5f, sz.z * s.z * 0.5f }
            };
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; internal set; }
        internal float radius { get; set; } = 0.5f;

        internal override void OnAdded()
        {
            base.OnAdded();
            Vector3 c, s;
            if (MeshLocalBounds(out c, out s))
            {
                center = c;
                radius = Math.Max(s.x, Math.Max(s.y, s.z)) * 0.5f;
            }
        }

        internal override Shape GetShape()
        {
            Vector3 s = Geometry.Abs(transform.lossyScale);
            Vector3 c = transform.TransformPoint(center);
            return new Shape { kind = Shape.Capsule, center = c, p0 = c, p1 = c, radius = Math.Abs(radius) * Math.Max(s.x, Math.Max(s.y, s.z)) };
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; internal set; }
        internal float radius { get; set; } = 0.5f;
        internal float height { get; set; } = 2f;
        internal int direction { get; set; } = 1;

        internal override void OnAdded()
        {
            base.OnAdded();
            Vector3 c, s;
            if (MeshLocalBounds(out c, out s))
            {
                center = c;
                height = s.y;
                radius = Math.Max(s.x, s.z) * 0.5f;
            }
        }

        internal override Shape GetShape() => CapsuleShape(center, Math.Abs(radius), Math.Abs(height), Math.Max(0, Math.Min(2, direction)));
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { internal get; set; }

        internal override void OnAdded()
        {
            base.OnAdded();
            MeshFilter mf = GetComponent<MeshFilter>();
            if (mf != null && mf.sharedMesh != null)
            {
                sharedMesh = mf.sharedMesh;
            }
        }

        internal override Shape GetShape()
        {
            Shape shape = new Shape { kind = Shape.Triangles, center = transform.position, tris = new Vector3[0] };
            if (sharedMesh == null)
            {
                return shape;
            }
            Vector3[] verts = sharedMesh.vertices;
            int[] tris = sharedMesh.triangles;
            Vector3[] world = new Vector3[verts.Length];
            for (int i = 0; i < verts.Length; i++)
            {
                world[i] = transform.TransformPoint(verts[i]);
            }
            // A mirrored object turns its triangles inside out; swap them back so the front stays the front.
            Vector3 ls = transform.lossyScale;
            bool flip = ls.x * ls.y * ls.z < 0f;
            shape.tris = new Vector3[tris.Length - tris.Length % 3];
            for (int t = 0; t < shape.tris.Length; t += 3)
            {
                shape.tris[t] = world[tris[t]];
                shape.tris[t + 1] = world[tris[flip ? t + 2 : t + 1]];
                shape.tris[t + 2] = world[tris[flip ? t + 1 : t + 2]];
            }
            return shape;
        }
    }

    public class CharacterController : Collider
    {
        internal Vector3 center { get; set; }
        internal float radius { get; set; } = 0.5f;
        internal float height { get; set; } = 2f;

        // As in Unity, the capsule (its two end spheres) sweeps along the motion, stops where it touches
        // another solid collider and slides the rest along that surface. Each sweep starts a skin behind,
        // so a controller resting on a surface still meets it; one already overlapped is passed through.
        public void Move(Vector3 motion)
        {
            // The skin here is fixed; Unity's controller instead uses its skinWidth, climbs steps
            // up to stepOffset, refuses slopes steeper than slopeLimit, sends
            // OnControllerColliderHit and returns CollisionFlags, and this stub does none of
            // these.
            const float skin = 1e-3f;
            for (int i = 0; i < 3 && motion.sqrMagnitude > 1e-12f; i++)
            {
                Shape own = GetShape();
                float dist = motion.magnitude, t = dist + skin;
                Vector3 d = motion / dist, n = Vector3.zero;
                foreach (Collider c in Physics.Colliders())
                {
                    if (c == this || c.isTrigger)
                    {
                        continue;
                    }
                    foreach (Vector3 end in new[] { own.p0, own.p1 })
                    {
                        float ct;
                        Vector3 cn;
                        if (Geometry.Cast(c.GetShape(), end - d * skin, d, own.radius, out ct, out cn) && ct < t)
                        {
                            t = ct;
                            n = cn;
                        }
                    }
                }
                float go = Math.Max(0f, t - skin);
                transform.position = transform.position + d * go;
                Vector3 rest = d * (dist - go);
                motion = rest - n * Vector3.Dot(rest, n);
            }
        }

        internal override Shape GetShape() => CapsuleShape(center, Math.Abs(radius), Math.Abs(height), 1);
    }

    /// <summary>
    /// This stub carries only the other collider and its object, unlike Unity, whose Collision also
    /// reports contact points, impulse, relative velocity and the other rigidbody.
    /// </summary>
    public class Collision
    {
        internal Collision(Collider other)
        {
            collider = other;
        }

        internal Collider collider { get; private set; }

        public GameObject gameObject => collider != null ? collider.gameObject : null;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }

        internal Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;

        // As in Unity: the rigidbody's transform when the collider belongs to one, else the collider's.
        public Transform transform
        {
            get
            {
                Rigidbody rb = rigidbody;
                if (rb != null)
                {
                    return rb.transform;
                }
                return collider != null ? collider.transform : null;
            }
        }
    }

    public class Rigidbody : Component
    {
        private float m_Mass = 1f;
        public float drag { internal get; set; }
        public float angularDrag { internal get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public Vector3 velocity { get; set; }
        internal Vector3 angularVelocity { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        internal float maxAngularVelocity { get; set; } = 7f;
        // Accelerations gathered since the last fixed step (forces already divided by mass).
        internal Vector3 m_Accel;
        internal Vector3 m_AngularAccel;

        public float mass
        {
            internal get { return m_Mass; }
            set { m_Mass = Math.Max(1e-7f, value); }
        }

        // Force and Acceleration act over the next fixed step, Impulse and VelocityChange at once.
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic)
            {
                Apply(mode == ForceMode.Force || mode == ForceMode.Impulse ? force / mass : force, mode, ref m_Accel, false);
            }
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
            {
                return;
            }
            Vector3 inertia = Inertia();
            Vector3 perInertia = new Vector3(torque.x / inertia.x, torque.y / inertia.y, torque.z / inertia.z);
            Apply(mode == ForceMode.Force || mode == ForceMode.Impulse ? perInertia : torque, mode, ref m_AngularAccel, true);
        }

        private void Apply(Vector3 change, ForceMode mode, ref Vector3 gathered, bool angular)
        {
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration)
            {
                gathered += change;
            }
            else if (angular)
            {
                angularVelocity += change;
            }
            else
            {
                velocity += change;
            }
        }

        // A solid box the size of the body's own colliders (a unit cube without any), about world axes.
        private Vector3 Inertia()
        {
            Vector3 size = Vector3.one;
            Collider[] cols = GetComponents<Collider>();
            if (cols.Length > 0)
            {
                Bounds b = cols[0].bounds;
                for (int i = 1; i < cols.Length; i++)
                {
                    b.Encapsulate(cols[i].bounds.min);
                    b.Encapsulate(cols[i].bounds.max);
                }
                size = b.size;
            }
            float k = mass / 12f;
            Vector3 inertia = new Vector3(k * (size.y * size.y + size.z * size.z), k * (size.x * size.x + size.z * size.z), k * (size.x * size.x + size.y * size.y));
            return new Vector3(Math.Max(inertia.x, 1e-4f), Math.Max(inertia.y, 1e-4f), Math.Max(inertia.z, 1e-4f));
        }

        /// <summary>
        /// Bodies move by their velocity with no collision response, so a falling body passes
        /// through floors and other colliders, unlike Unity, whose solver stops and pushes bodies
        /// apart at contacts.
        /// </summary>
        internal void Step(float dt)
        {
            Vector3 accel = m_Accel, angularAccel = m_AngularAccel;
            m_Accel = Vector3.zero;
            m_AngularAccel = Vector3.zero;
            if (isKinematic)
            {
                return;
            }
            Vector3 v = velocity + accel * dt;
            if (useGravity)
            {
                v += Physics.gravity * dt;
            }
            v *= 1f / (1f + Math.Max(0f, drag) * dt);
            v = Freeze(v, (int)constraints);
            velocity = v;
            if (v.sqrMagnitude > 0f)
            {
                transform.position = transform.position + v * dt;
            }
            Vector3 w = angularVelocity + angularAccel * dt;
            w *= 1f / (1f + Math.Max(0f, angularDrag) * dt);
            w = Freeze(w, (int)constraints >> 3);
            if (w.magnitude > maxAngularVelocity)
            {
                w = w.normalized * maxAngularVelocity;
            }
            angularVelocity = w;
            float speed = w.magnitude;
            if (speed > 1e-6f)
            {
                transform.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, w / speed) * transform.rotation;
            }
        }

        // Zeroes the axes whose bits (2, 4, 8 for x, y, z) are set.
        private static Vector3 Freeze(Vector3 v, int bits) => new Vector3((bits & 2) != 0 ? 0f : v.x, (bits & 4) != 0 ? 0f : v.y, (bits & 8) != 0 ? 0f : v.z);
    }

    [RequireComponent(typeof(Rigidbody))]
    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 anchor { internal get; set; }
        public Vector3 connectedAnchor { internal get; set; }
        public bool autoConfigureConnectedAnchor { internal get; set; } = true;
        internal bool m_Configured;

        internal Vector3 ConnectedPoint()
        {
            if (autoConfigureConnectedAnchor && !m_Configured)
            {
                Vector3 own = transform.TransformPoint(anchor);
                connectedAnchor = connectedBody != null ? connectedBody.transform.InverseTransformPoint(own) : own;
            }
            m_Configured = true;
            return connectedBody != null ? connectedBody.transform.TransformPoint(connectedAnchor) : connectedAnchor;
        }

        internal virtual void Step(float dt)
        {
        }
    }

    public class SpringJoint : Joint
    {
        public float spring { internal get; set; } = 10f;
        public float damper { internal get; set; } = 0.2f;

        internal override void Step(float dt)
        {
            Rigidbody body = GetComponent<Rigidbody>();
            if (body == null)
            {
                return;
            }
            Rigidbody other = connectedBody;
            Vector3 target = ConnectedPoint();
            Vector3 stretch = target - transform.TransformPoint(anchor);
            Vector3 relative = body.velocity - (other != null ? other.velocity : Vector3.zero);
            Vector3 force = stretch * spring - relative * damper;
            body.AddForce(force);
            if (other != null)
            {
                other.AddForce(-force);
            }
        }
    }

    public static class Physics
    {
        internal const int DefaultRaycastLayers = ~(1 << 2);
        internal static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        private static Dictionary<Pair, bool> s_Contacts = new Dictionary<Pair, bool>();
        private static GameObject s_Hovered;
        private static GameObject s_Pressed;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, out hitInfo);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Cast(origin, direction, 0f, maxDistance, layerMask, out hitInfo);

        public static bool SphereCast(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, out hit);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Cast(origin, direction, radius, maxDistance, layerMask, out hitInfo);

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
        {
            Vector3 d = end - start;
            return Cast(start, d, 0f, d.magnitude, layerMask, out hitInfo);
        }

        // Every enabled collider on an object active in the hierarchy.
        internal static List<Collider> Colliders()
        {
            List<Collider> found = new List<Collider>();
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go == null || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    if (c.enabled)
                    {
                        found.Add(c);
                    }
                }
            }
            return found;
        }

        // Sweeps a sphere of the given radius (0: a ray) and keeps the nearest hit.
        private static bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            Vector3 d = direction.normalized;
            if (d.sqrMagnitude < 0.5f || maxDistance < 0f || float.IsNaN(maxDistance))
            {
                return false;
            }
            radius = Math.Max(0f, radius);
            bool found = false;
            float best = maxDistance;
            foreach (Collider c in Colliders())
            {
                if ((layerMask & (1 << (c.gameObject.layer & 31))) == 0)
                {
                    continue;
                }
                float t;
                Vector3 n;
                if (Geometry.Cast(c.GetShape(), origin, d, radius, out t, out n) && t <= best)
                {
                    best = t;
                    found = true;
                    hitInfo.collider = c;
                    hitInfo.distance = t;
                    hitInfo.normal = n;
                    hitInfo.point = origin + d * t - n * radius;
                }
            }
            return found;
        }

        internal static void FixedStep()
        {
            float dt = Time.deltaTime;
            List<GameObject> active = new List<GameObject>();
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go != null && go.activeInHierarchy)
                {
                    active.Add(go);
                }
            }
            foreach (GameObject go in active)
            {
                foreach (Joint j in go.GetComponents<Joint>())
                {
                    j.Step(dt);
                }
            }
            foreach (GameObject go in active)
            {
                foreach (Rigidbody rb in go.GetComponents<Rigidbody>())
                {
                    rb.Step(dt);
                }
            }
            Contacts();
        }

        // Pairs of overlapping world boxes where a body is involved, with Enter, Stay and Exit messages.
        private static void Contacts()
        {
            List<Collider> cols = Colliders();
            Bounds[] boxes = new Bounds[cols.Count];
            Rigidbody[] bodies = new Rigidbody[cols.Count];
            for (int i = 0; i < cols.Count; i++)
            {
                boxes[i] = cols[i].bounds;
                bodies[i] = cols[i].attachedRigidbody;
            }
            Dictionary<Pair, bool> current = new Dictionary<Pair, bool>();
            for (int i = 0; i < cols.Count; i++)
            {
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    bool bodyA = ra != null || cols[i] is CharacterController;
                    bool bodyB = rb != null || cols[j] is CharacterController;
                    if (!bodyA && !bodyB || ra != null && ra == rb || cols[i].gameObject == cols[j].gameObject)
                    {
                        continue;
                    }
                    bool trigger = cols[i].isTrigger || cols[j].isTrigger;
                    // Unity sends collision messages only when a non-kinematic body takes part.
                    if (!trigger && !(ra != null && !ra.isKinematic) && !(rb != null && !rb.isKinematic))
                    {
                        continue;
                    }
                    // Contact is judged only by overlap of the two world bounding boxes, so a
                    // sphere near a box corner counts as touching when only their boxes meet,
                    // unlike Unity, which tests the shapes themselves.
                    if (Overlap(boxes[i], boxes[j]))
                    {
                        current[new Pair(cols[i], cols[j])] = trigger;
                    }
                }
            }
            Dictionary<Pair, bool> previous = s_Contacts;
            s_Contacts = current;
            foreach (KeyValuePair<Pair, bool> p in previous)
            {
                bool now;
                bool gone = !current.TryGetValue(p.Key, out now) || now != p.Value;
                // A pair that ended because a side was destroyed or switched off is dropped.
                if (gone && Live(p.Key.a) && Live(p.Key.b))
                {
                    Send(p.Key.a, p.Key.b, p.Value, "Exit");
                    Send(p.Key.b, p.Key.a, p.Value, "Exit");
                }
            }
            foreach (KeyValuePair<Pair, bool> p in current)
            {
                bool was;
                string phase = previous.TryGetValue(p.Key, out was) && was == p.Value ? "Stay" : "Enter";
                Send(p.Key.a, p.Key.b, p.Value, phase);
                Send(p.Key.b, p.Key.a, p.Value, phase);
            }
        }

        private static bool Live(Collider c) => c != null && c.enabled && c.gameObject.activeInHierarchy;

        private static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y && amin.z <= bmax.z && bmin.z <= amax.z;
        }

        // The message goes to the collider's object and, when different, to its body's object.
        private static void Send(Collider self, Collider other, bool trigger, string phase)
        {
            if (self == null || other == null)
            {
                return;
            }
            string method = (trigger ? "OnTrigger" : "OnCollision") + phase;
            object arg = trigger ? (object)other : new Collision(other);
            GameObject go = self.gameObject;
            Rigidbody rb = self.attachedRigidbody;
            go.Message(method, arg);
            if (rb != null && rb.gameObject != go)
            {
                rb.gameObject.Message(method, arg);
            }
        }

        internal static void MouseStep()
        {
            // OnMouseDrag while the button is held and OnMouseUpAsButton on release over the
            // pressed object, which Unity also sends, never reach any object in this stub.
            GameObject now = null;
            Camera cam = Camera.main;
            RaycastHit hit;
            if (cam != null && Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit))
            {
                now = hit.collider.gameObject;
            }
            if (s_Hovered != null && s_Hovered != now)
            {
                s_Hovered.Message("OnMouseExit", null);
            }
            GameObject before = s_Hovered;
            s_Hovered = now;
            if (now != null && now != before)
            {
                now.Message("OnMouseEnter", null);
            }
            if (now != null)
            {
                now.Message("OnMouseOver", null);
                if (Input.GetKeyDown(KeyCode.Mouse0))
                {
                    s_Pressed = now;
                    now.Message("OnMouseDown", null);
                }
            }
            // OnMouseUp goes to the object that got OnMouseDown, wherever the mouse is now.
            if (s_Pressed != null && !Input.GetKey(KeyCode.Mouse0))
            {
                GameObject pressed = s_Pressed;
                s_Pressed = null;
                pressed.Message("OnMouseUp", null);
            }
        }

        internal static void ResetState()
        {
            s_Contacts.Clear();
            s_Hovered = null;
            s_Pressed = null;
        }

        private struct Pair : IEquatable<Pair>
        {
            internal readonly Collider a, b;

            internal Pair(Collider a, Collider b)
            {
                this.a = a;
                this.b = b;
            }

            public bool Equals(Pair o) => ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b) || ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a);

            public override bool Equals(object obj) => obj is Pair && Equals((Pair)obj);

            public override int GetHashCode() => RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
        }
    }

    // Ray and swept-sphere tests against shapes. Each test returns 1 for a hit at t (with the outward
    // normal n), 0 for a miss and -1 when the start lies inside the shape (never hit, as in Unity).
    internal static class Geometry
    {
        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));

        internal static float Comp(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;

        internal static Vector3 Unit(int i) => i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward;

        internal static Bounds BoundsOf(Shape s)
        {
            switch (s.kind)
            {
                case Shape.Box:
                    Vector3 ext = Abs(s.axes[0]) * s.half[0] + Abs(s.axes[1]) * s.half[1] + Abs(s.axes[2]) * s.half[2];
                    return new Bounds(s.center, ext * 2f);
                case Shape.Capsule:
                    Vector3 lo = Min(s.p0, s.p1) - Vector3.one * s.radius;
                    Vector3 hi = Max(s.p0, s.p1) + Vector3.one * s.radius;
                    return new Bounds((lo + hi) * 0.5f, hi - lo);
                default:
                    if (s.tris.Length == 0)
                    {
                        return new Bounds(s.center, Vector3.zero);
                    }
                    Vector3 a = s.tris[0], b = s.tris[0];
                    foreach (Vector3 p in s.tris)
                    {
                        a = Min(a, p);
                        b = Max(b, p);
                    }
                    return new Bounds((a + b) * 0.5f, b - a);
            }
        }

        private static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));

        private static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));

        // The nearest hit of a sphere of radius r moving from o along the unit direction d. The sphere
        // against a shape is the centre against the shape grown by r (its Minkowski sum), built here
        // from pieces whose nearest entry is the union's nearest entry.
        internal static bool Cast(Shape s, Vector3 o, Vector3 d, float r, out float t, out Vector3 n)
        {
            int state = 0;
            t = float.PositiveInfinity;
            n = Vector3.zero;
            switch (s.kind)
            {
                case Shape.Box:
                    if (r <= 0f)
                    {
                        Take(RayBox(o, d, s.center, s.axes, s.half, out float bt, out Vector3 bn), bt, bn, ref state, ref t, ref n);
                        break;
                    }
                    for (int i = 0; i < 3; i++)
                    {
                        float[] grown = (float[])s.half.Clone();
                        grown[i] += r;
                        Take(RayBox(o, d, s.center, s.axes, grown, out float ft, out Vector3 fn), ft, fn, ref state, ref t, ref n);
                        int j = (i + 1) % 3, k = (i + 2) % 3;
                        for (int sj = -1; sj <= 1; sj += 2)
                        {
                            for (int sk = -1; sk <= 1; sk += 2)
                            {
                                Vector3 mid = s.center + s.axes[j] * (s.half[j] * sj) + s.axes[k] * (s.half[k] * sk);
                                Vector3 along = s.axes[i] * s.half[i];
                                Take(RayCapsule(o, d, mid - along, mid + along, r, out float et, out Vector3 en), et, en, ref state, ref t, ref n);
                            }
                        }
                    }
                    break;
                case Shape.Capsule:
                    Take(RayCapsule(o, d, s.p0, s.p1, s.radius + r, out float ct, out Vector3 cn), ct, cn, ref state, ref t, ref n);
                    break;
                default:
                    for (int i = 0; i + 2 < s.tris.Length; i += 3)
                    {
                        Vector3 a = s.tris[i], b = s.tris[i + 1], c = s.tris[i + 2];
                        Vector3 face = Vector3.Cross(b - a, c - a);
                        // Only front faces are hit, as Unity's mesh colliders are by default.
                        if (face.sqrMagnitude < 1e-20f || Vector3.Dot(face, d) >= 0f)
                        {
                            continue;
                        }
                        Vector3 up = face.normalized * r;
                        Take(RayTriangle(o, d, a + up, b + up, c + up, out float tt, out Vector3 tn), tt, tn, ref state, ref t, ref n);
                        if (r > 0f)
                        {
                            Take(RayCapsule(o, d, a, b, r, out float e1, out Vector3 n1), e1, n1, ref state, ref t, ref n);
                            Take(RayCapsule(o, d, b, c, r, out float e2, out Vector3 n2), e2, n2, ref state, ref t, ref n);
                            Take(RayCapsule(o, d, c, a, r, out float e3, out Vector3 n3), e3, n3, ref state, ref t, ref n);
                        }
                    }
                    break;
            }
            return state == 1;
        }

        private static void Take(int status, float t, Vector3 n, ref int state, ref float bestT, ref Vector3 bestN)
        {
            if (status < 0)
            {
                state = -1;
            }
            else if (status > 0 && state >= 0 && t < bestT)
            {
                state = 1;
                bestT = t;
                bestN = n;
            }
        }

        private static int RayBox(Vector3 o, Vector3 d, Vector3 c, Vector3[] axes, float[] half, out float t, out Vector3 n)
        {
            t = 0f;
            n = Vector3.zero;
            Vector3 p = o - c;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            bool inside = true;
            for (int i = 0; i < 3; i++)
            {
                float e = Vector3.Dot(p, axes[i]), f = Vector3.Dot(d, axes[i]), h = half[i];
                if (Math.Abs(e) > h)
                {
                    inside = false;
                }
                if (Math.Abs(f) < 1e-9f)
                {
                    if (Math.Abs(e) > h)
                    {
                        return 0;
                    }
                    continue;
                }
                float t1 = (-h - e) / f, t2 = (h - e) / f;
                Vector3 entry = -axes[i];
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                    entry = axes[i];
                }
                if (t1 > tmin)
                {
                    tmin = t1;
                    n = entry;
                }
                tmax = Math.Min(tmax, t2);
            }
            if (inside)
            {
                return -1;
            }
            if (tmin > tmax || tmax < 0f || tmin < 0f)
            {
                return 0;
            }
            t = tmin;
            return 1;
        }

        private static int RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t, out Vector3 n)
        {
            t = 0f;
            n = Vector3.zero;
            Vector3 oc = o - c;
            float b = Vector3.Dot(oc, d), cc = Vector3.Dot(oc, oc) - r * r;
            if (cc <= 0f)
            {
                return -1;
            }
            float disc = b * b - cc;
            if (disc < 0f || b > 0f)
            {
                return 0;
            }
            t = -b - (float)Math.Sqrt(disc);
            n = r > 0f ? (o + d * t - c) / r : -d;
            return 1;
        }

        private static int RayCapsule(Vector3 o, Vector3 d, Vector3 p0, Vector3 p1, float r, out float t, out Vector3 n)
        {
            t = 0f;
            n = Vector3.zero;
            Vector3 u = p1 - p0;
            float len2 = Vector3.Dot(u, u);
            float s0 = len2 > 1e-12f ? Mathf.Clamp01(Vector3.Dot(o - p0, u) / len2) : 0f;
            if ((o - (p0 + u * s0)).sqrMagnitude <= r * r)
            {
                return -1;
            }
            int state = 0;
            float best = float.PositiveInfinity;
            if (len2 > 1e-12f)
            {
                Vector3 w = o - p0;
                float du = Vector3.Dot(d, u) / len2, wu = Vector3.Dot(w, u) / len2;
                Vector3 dp = d - u * du, wp = w - u * wu;
                float a = Vector3.Dot(dp, dp), b = Vector3.Dot(wp, dp), c = Vector3.Dot(wp, wp) - r * r;
                float disc = b * b - a * c;
                if (a > 1e-12f && disc >= 0f)
                {
                    float tc = (-b - (float)Math.Sqrt(disc)) / a;
                    float s = wu + du * tc;
                    if (tc >= 0f && s >= 0f && s <= 1f)
                    {
                        best = tc;
                        n = (o + d * tc - (p0 + u * s)).normalized;
                        state = 1;
                    }
                }
            }
            Take(RaySphere(o, d, p0, r, out float t0, out Vector3 n0), t0, n0, ref state, ref best, ref n);
            Take(RaySphere(o, d, p1, r, out float t1, out Vector3 n1), t1, n1, ref state, ref best, ref n);
            t = best;
            return state;
        }

        private static int RayTriangle(Vector3 o, Vector3 d, Vector3 a, Vector3 b, Vector3 c, out float t, out Vector3 n)
        {
            t = 0f;
            n = Vector3.zero;
            Vector3 e1 = b - a, e2 = c - a;
            Vector3 p = Vector3.Cross(d, e2);
            float det = Vector3.Dot(e1, p);
            if (Math.Abs(det) < 1e-12f)
            {
                return 0;
            }
            float inv = 1f / det;
            Vector3 q = o - a;
            float u = Vector3.Dot(q, p) * inv;
            if (u < 0f || u > 1f)
            {
                return 0;
            }
            Vector3 qe = Vector3.Cross(q, e1);
            float v = Vector3.Dot(d, qe) * inv;
            if (v < 0f || u + v > 1f)
            {
                return 0;
            }
            t = Vector3.Dot(e2, qe) * inv;
            if (t < 0f)
            {
                return 0;
            }
            n = Vector3.Cross(e1, e2).normalized;
            return 1;
        }
    }
}
