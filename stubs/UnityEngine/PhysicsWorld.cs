// Stand-in for the Unity engine: rigidbodies, forces, joints and the physics step and ray queries, written from the game's callers; bodies move but do not push each other apart.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        internal static readonly List<Rigidbody> all = new List<Rigidbody>();
        public Rigidbody() { all.Add(this); }
        internal override void OnCloned() { if (!all.Contains(this)) all.Add(this); acc = dv = accA = dw = Vector3.zero; }

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float maxAngularVelocity { get; set; } = 7;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        // Pending changes until the next step: accelerations (per second) and instant velocity changes.
        Vector3 acc, dv, accA, dw;
        static void Add(Vector3 f, ForceMode m, float mass, ref Vector3 a, ref Vector3 v)
        {
            if (m == ForceMode.Force) a += f / mass;
            else if (m == ForceMode.Acceleration) a += f;
            else if (m == ForceMode.Impulse) v += f / mass;
            else v += f;
        }
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => Add(force, mode, mass, ref acc, ref dv);
        // Torque over mass stands in for the inertia tensor.
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => Add(torque, mode, mass, ref accA, ref dw);

        internal void Integrate(float dt)
        {
            if (!isKinematic)
            {
                ConstantForce cf = GetComponent<ConstantForce>();
                if (cf != null && cf.enabled)
                {
                    AddForce(cf.force + transform.TransformDirection(cf.relativeForce));
                    AddTorque(cf.torque);
                }
                Vector3 v = velocity + acc * dt + dv + (useGravity ? Physics.gravity * dt : Vector3.zero);
                velocity = v / (1 + drag * dt);
                Vector3 w = (angularVelocity + accA * dt + dw) / (1 + angularDrag * dt);
                angularVelocity = w = Vector3.ClampMagnitude(w, maxAngularVelocity);
                transform.position += velocity * dt;
                if (w.sqrMagnitude > 0) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * transform.rotation;
            }
            acc = dv = accA = dw = Vector3.zero;
        }
    }

    public class ConstantForce : Behaviour
    {
        public Vector3 force { get; set; }
        public Vector3 relativeForce { get; set; }
        public Vector3 torque { get; set; }
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
    }

    public class ConfigurableJoint : Joint { }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public const int IgnoreRaycastLayer = 1 << 2, DefaultRaycastLayers = ~IgnoreRaycastLayer, AllLayers = ~0;

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Live<Collider>(Collider.all))
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out RaycastHit h, maxDistance))
                    hits.Add(h);
            return hits.ToArray();
        }

        // Prunes destroyed entries and returns the ones on active scene objects (and enabled, for colliders).
        static List<T> Live<T>(List<T> list) where T : Component
        {
            list.RemoveAll(c => !c);
            return list.FindAll(c => c is Collider col ? col.live : c.gameObject.activeInHierarchy && !c.gameObject.isAsset);
        }

        // Pairs overlapping after the last step (earlier-registered collider first), true for a trigger pair.
        static Dictionary<(Collider, Collider), bool> pairs = new Dictionary<(Collider, Collider), bool>(new PairEq());

        sealed class PairEq : IEqualityComparer<(Collider, Collider)>
        {
            public bool Equals((Collider, Collider) p, (Collider, Collider) q) => ReferenceEquals(p.Item1, q.Item1) && ReferenceEquals(p.Item2, q.Item2);
            public int GetHashCode((Collider, Collider) p) => RuntimeHelpers.GetHashCode(p.Item1) * 31 + RuntimeHelpers.GetHashCode(p.Item2);
        }

        // Forgets all bodies, colliders and contacts (for a host reset).
        internal static void Reset()
        {
            Rigidbody.all.Clear();
            Collider.all.Clear();
            pairs.Clear();
            gravity = new Vector3(0, -9.81f, 0);
        }

        // One fixed step: move bodies, then find overlaps of primitive colliders by world bounds and send the messages.
        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in Live<Rigidbody>(Rigidbody.all)) rb.Integrate(dt);

            List<Collider> cs = Live<Collider>(Collider.all).FindAll(c => !(c is MeshCollider));
            int n = cs.Count;
            Bounds[] bs = new Bounds[n];
            Rigidbody[] rbs = new Rigidbody[n];
            for (int i = 0; i < n; i++) { bs[i] = cs[i].bounds; rbs[i] = cs[i].attachedRigidbody; }

            var now = new Dictionary<(Collider, Collider), bool>(new PairEq());
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    Rigidbody ra = rbs[i], rb = rbs[j];
                    if ((ra == null && rb == null) || ReferenceEquals(ra, rb) || !bs[i].Intersects(bs[j])) continue;
                    bool trigger = cs[i].isTrigger || cs[j].isTrigger;
                    if (trigger || (ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic)) now[(cs[i], cs[j])] = trigger;
                }

            var old = pairs;
            pairs = now;
            // Pairs that ended are told first, so a gaze moving straight on leaves one marker before entering the next.
            foreach (var p in old)
            {
                if (!p.Key.Item1.live || !p.Key.Item2.live) continue; // gone or switched off: dropped silently
                if (now.TryGetValue(p.Key, out bool t) && t == p.Value) continue;
                if (p.Value) Trigger(p.Key, "OnTriggerExit");
                else Collide(p.Key, "OnCollisionExit", false);
            }
            foreach (var p in now)
            {
                bool was = old.TryGetValue(p.Key, out bool oldTrigger) && oldTrigger == p.Value;
                if (p.Value) Trigger(p.Key, was ? "OnTriggerStay" : "OnTriggerEnter");
                else if (!was) Collide(p.Key, "OnCollisionEnter", true);
            }
        }

        // Sends to the collider's GameObject and to its rigidbody's when that is another one.
        static void Send(Collider to, string msg, object arg)
        {
            if (!to) return;
            Rigidbody rb = to.attachedRigidbody;
            to.gameObject.Message(msg, arg);
            if (rb != null && rb.gameObject != to.gameObject) rb.gameObject.Message(msg, arg);
        }

        static void Trigger((Collider a, Collider b) p, string msg)
        {
            Send(p.a, msg, p.b);
            Send(p.b, msg, p.a);
        }

        static void Collide((Collider a, Collider b) p, string msg, bool contacts)
        {
            Send(p.a, msg, MakeCollision(p.a, p.b, contacts));
            Send(p.b, msg, MakeCollision(p.b, p.a, contacts));
        }

        // The contact lies on the other collider nearest this one's centre; its normal points from there to the centre.
        static Collision MakeCollision(Collider me, Collider other, bool contacts)
        {
            Rigidbody mr = me.attachedRigidbody, or = other.attachedRigidbody;
            Collision c = new Collision { collider = other, relativeVelocity = (or != null ? or.velocity : Vector3.zero) - (mr != null ? mr.velocity : Vector3.zero) };
            if (!contacts) return c;
            Vector3 centre = me.bounds.center, point = other.ClosestPoint(centre), normal = (centre - point).normalized;
            if (normal == Vector3.zero) normal = (centre - other.bounds.center).normalized;
            if (normal == Vector3.zero) normal = Vector3.up;
            c.contacts = new[] { new ContactPoint { point = point, normal = normal, thisCollider = me, otherCollider = other } };
            return c;
        }
    }
}
