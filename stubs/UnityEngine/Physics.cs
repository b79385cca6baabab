// Stand-in for Unity's physics (UnityEngine): 2D bodies integrate gravity and velocity, 2D
// colliders report overlaps as trigger and collision messages, 3D box colliders take raycasts.
// There is no solver: nothing bounces off anything.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float gravityScale = 1;
        public float mass = 1;
        public RigidbodyType2D bodyType;
        public bool simulated = true;
        [NonSerialized] Vector2 force;
        [NonSerialized] float torque;
        public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
        public float rotation { get => transform.eulerAngles.z; set => transform.rotation = Quaternion.Euler(0, 0, value); }

        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse) velocity += f / mass; else force += f;
        }
        public void AddForceAtPosition(Vector2 f, Vector2 at, ForceMode2D mode = ForceMode2D.Force)
        {
            AddForce(f, mode);
            Vector2 r = at - (Vector2)transform.position;
            float t = r.x * f.y - r.y * f.x;
            // An angular impulse is divided by mass here, and so is torque in AddTorque and
            // Integrate. Unity divides by the body's rotational inertia, so spin rates differ from
            // Unity's.
            if (mode == ForceMode2D.Impulse) angularVelocity += t / mass * Mathf.Rad2Deg; else torque += t;
        }
        public void AddTorque(float t, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse) angularVelocity += t / mass * Mathf.Rad2Deg; else torque += t;
        }
        /// <summary>
        /// This sets the transform at once, unlike Unity, which moves the body during the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector2 p) => position = p;

        internal void Integrate(float dt)
        {
            if (bodyType == RigidbodyType2D.Dynamic)
            {
                // Gravity is a fixed (0, -9.81) here. Unity takes Physics2D.gravity, which starts
                // at that value but can be changed.
                velocity += (new Vector2(0, -9.81f) * gravityScale + force / mass) * dt;
                angularVelocity += torque / mass * Mathf.Rad2Deg * dt;
            }
            force = Vector2.zero; torque = 0;
            if (bodyType == RigidbodyType2D.Static) return;
            transform.position += (Vector3)(velocity * dt);
            if (angularVelocity != 0) transform.Rotate(0, 0, angularVelocity * dt, Space.World);
        }
    }

    public class PhysicsMaterial2D : Object
    {
        public float friction = 0.4f, bounciness;
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;
        public PhysicsMaterial2D sharedMaterial;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal Vector2 Center => transform.TransformPoint(offset);
        internal abstract Vector2 HalfExtents { get; }
        internal abstract float Radius { get; }
        internal bool IsCircle => this is CircleCollider2D;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 HalfExtents
        {
            get
            {
                // The box's extent after rotation, as an axis-aligned box.
                Vector3 s = transform.lossyScale;
                Vector3 a = transform.rotation * new Vector3(size.x * s.x / 2, 0, 0), b = transform.rotation * new Vector3(0, size.y * s.y / 2, 0);
                return new Vector2(Mathf.Abs(a.x) + Mathf.Abs(b.x), Mathf.Abs(a.y) + Mathf.Abs(b.y));
            }
        }
        internal override float Radius => 0;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Vector2 HalfExtents => new Vector2(Radius, Radius);
        internal override float Radius => radius * Mathf.Max(Mathf.Abs(transform.lossyScale.x), Mathf.Abs(transform.lossyScale.y));
    }

    public struct ContactPoint2D
    {
        public Vector2 point, normal;
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody => collider.attachedRigidbody;
        public Rigidbody2D otherRigidbody => otherCollider.attachedRigidbody;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Vector2 relativeVelocity { get; internal set; }
        internal ContactPoint2D contact;
        /// <summary>
        /// There is always one contact, at the midpoint between the two centres with its normal
        /// along the line between them, and GetContact ignores its index. Unity reports the
        /// solver's contact points.
        /// </summary>
        public int contactCount => 1;
        public ContactPoint2D GetContact(int i) => contact;
    }

    /// <summary>
    /// Joint settings are only stored here: Step never reads them, so unlike Unity no joint
    /// constrains any body.
    /// </summary>
    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        public Vector2 anchor, connectedAnchor;
    }
    public struct JointMotor2D { public float motorSpeed, maxMotorTorque; }
    public class HingeJoint2D : Joint2D
    {
        public bool useMotor, useLimits;
        public JointMotor2D motor;
    }
    public class SpringJoint2D : Joint2D
    {
        public float distance = 1, frequency, dampingRatio;
        public bool autoConfigureDistance;
    }

    public static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset() => touching = new HashSet<(Collider2D, Collider2D)>();

        static bool Live(Component c) => c && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);

        /// <summary>
        /// This tests the shapes as they are now. Unity's IsTouching reports contacts from the last
        /// physics step.
        /// </summary>
        public static bool IsTouching(Collider2D a, Collider2D b) => Live(a) && Live(b) && Overlap(a, b);

        internal static bool Overlap(Collider2D a, Collider2D b)
        {
            Vector2 ca = a.Center, cb = b.Center;
            if (a.IsCircle && b.IsCircle) return (ca - cb).magnitude < a.Radius + b.Radius;
            if (!a.IsCircle && !b.IsCircle)
            {
                Vector2 ha = a.HalfExtents, hb = b.HalfExtents;
                // Boxes are compared as the axis-aligned bounds of their rotated shapes, so a
                // rotated box overlaps more than it would in Unity, which tests the true shape.
                return Mathf.Abs(ca.x - cb.x) < ha.x + hb.x && Mathf.Abs(ca.y - cb.y) < ha.y + hb.y;
            }
            Collider2D box = a.IsCircle ? b : a, circle = a.IsCircle ? a : b;
            Vector2 c = circle.Center, bc = box.Center, h = box.HalfExtents;
            Vector2 nearest = new Vector2(Mathf.Clamp(c.x, bc.x - h.x, bc.x + h.x), Mathf.Clamp(c.y, bc.y - h.y, bc.y + h.y));
            return (c - nearest).magnitude < circle.Radius;
        }

        /// <summary>One fixed step: bodies move, then every pair that starts to overlap is told.</summary>
        internal static void Step(float dt)
        {
            foreach (Rigidbody2D rb in Engine.LiveComponents().OfType<Rigidbody2D>().Where(r => r.simulated).ToList())
                if (rb) rb.Integrate(dt);
            List<Collider2D> cols = Engine.LiveComponents().OfType<Collider2D>().Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            var enters = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider2D a = cols[i], b = cols[j];
                    Rigidbody2D ra = a.attachedRigidbody, rbb = b.attachedRigidbody;
                    if (ra == null && rbb == null || ra != null && ra == rbb) continue;
                    if (!Overlap(a, b)) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b))) enters.Add((a, b));
                }
            // Only enter messages are sent here: pairs that stay together or separate get no Stay
            // or Exit message, unlike in Unity.
            touching = now;
            foreach (var (a, b) in enters)
            {
                if (!Live(a) || !Live(b)) continue;
                if (a.isTrigger || b.isTrigger)
                {
                    Tell(a, "OnTriggerEnter2D", b);
                    Tell(b, "OnTriggerEnter2D", a);
                }
                else
                {
                    Vector2 va = a.attachedRigidbody ? a.attachedRigidbody.velocity : Vector2.zero;
                    Vector2 vb = b.attachedRigidbody ? b.attachedRigidbody.velocity : Vector2.zero;
                    Vector2 point = (a.Center + b.Center) / 2, normal = (a.Center - b.Center).normalized;
                    Tell(a, "OnCollisionEnter2D", new Collision2D { collider = b, otherCollider = a, relativeVelocity = vb - va, contact = new ContactPoint2D { point = point, normal = normal } });
                    Tell(b, "OnCollisionEnter2D", new Collision2D { collider = a, otherCollider = b, relativeVelocity = va - vb, contact = new ContactPoint2D { point = point, normal = -normal } });
                }
            }
        }

        static void Tell(Collider2D self, string message, object arg)
        {
            if (!Live(self)) return;
            var targets = self.gameObject.GetComponents<MonoBehaviour>().ToList();
            Rigidbody2D rb = self.attachedRigidbody;
            if (rb && rb.gameObject != self.gameObject) targets.AddRange(rb.gameObject.GetComponents<MonoBehaviour>());
            // Only active and enabled scripts get messages here, while Unity also sends trigger
            // and collision messages to disabled MonoBehaviours.
            foreach (MonoBehaviour m in targets) if (m.isActiveAndEnabled) Engine.Send(m, message, arg);
        }
    }

    public class BoxCollider : Component
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public bool isTrigger;
        public bool enabled = true;
    }

    public struct RaycastHit
    {
        public BoxCollider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        /// <summary>
        /// The default mask ~0 hits every layer, including Ignore Raycast. Unity's default,
        /// DefaultRaycastLayers, leaves that layer out.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = ~0, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> hits = All(origin, direction, maxDistance, layerMask, q);
            hit = hits.FirstOrDefault();
            return hits.Count > 0;
        }
        /// <summary>
        /// These results come sorted nearest first, while Unity leaves the order of RaycastNonAlloc
        /// results undefined.
        /// </summary>
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = ~0, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> hits = All(origin, direction, maxDistance, layerMask, q);
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }

        /// <summary>Every box the ray enters, nearest first; a box that holds the origin is not hit.</summary>
        static List<RaycastHit> All(Vector3 origin, Vector3 dir, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            dir = dir.normalized;
            var hits = new List<RaycastHit>();
            foreach (BoxCollider b in Engine.LiveComponents().OfType<BoxCollider>())
            {
                if (!b.enabled || (layerMask & (1 << b.gameObject.layer)) == 0) continue;
                if (b.isTrigger && q == QueryTriggerInteraction.Ignore) continue;
                // The box in its own space, where it is axis-aligned.
                Vector3 o = b.transform.InverseTransformPoint(origin) - b.center;
                Vector3 d = b.transform.InverseTransformDirection(dir);
                Vector3 s = b.transform.lossyScale;
                Vector3 half = b.size / 2;
                float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
                bool miss = false;
                for (int k = 0; k < 3 && !miss; k++)
                {
                    float ok = k == 0 ? o.x : k == 1 ? o.y : o.z, dk = k == 0 ? d.x : k == 1 ? d.y : d.z, hk = k == 0 ? half.x : k == 1 ? half.y : half.z;
                    float sk = Mathf.Abs(k == 0 ? s.x : k == 1 ? s.y : s.z);
                    dk /= sk == 0 ? 1 : sk;
                    if (Mathf.Abs(dk) < 1e-9f) { if (ok < -hk || ok > hk) miss = true; continue; }
                    float t1 = (-hk - ok) / dk, t2 = (hk - ok) / dk;
                    tmin = Mathf.Max(tmin, Mathf.Min(t1, t2));
                    tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
                }
                if (miss || tmax < tmin || tmin <= 0 || tmin > maxDistance) continue;
                hits.Add(new RaycastHit { collider = b, distance = tmin, point = origin + dir * tmin });
            }
            return hits.OrderBy(h => h.distance).ToList();
        }
    }
}
