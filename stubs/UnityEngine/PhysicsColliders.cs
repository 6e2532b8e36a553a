// Stand-in for the Unity engine: colliders, ray hits and collisions, written from the game's callers; shapes are tested in plain geometry.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        // Every collider made so far; destroyed ones are pruned by Physics.
        internal static readonly List<Collider> all = new List<Collider>();
        protected Collider() { all.Add(this); }
        internal override void OnCloned() { if (!all.Contains(this)) all.Add(this); }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public abstract Bounds bounds { get; }
        internal bool live => this && enabled && gameObject.activeInHierarchy && !gameObject.isAsset;

        // Point of the collider nearest to p (p itself when inside).
        public virtual Vector3 ClosestPoint(Vector3 p) => bounds.ClosestPoint(p);

        // Nearest hit along the ray within maxDistance; a ray starting inside a solid shape misses it.
        public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit { collider = this };
            if (!Cast(ray.origin, ray.direction, out float t, out Vector3 n) || t > maxDistance) return false;
            hit.distance = t;
            hit.point = ray.GetPoint(t);
            hit.normal = n.normalized;
            return true;
        }
        internal abstract bool Cast(Vector3 o, Vector3 d, out float t, out Vector3 n);

        internal static float MaxAbs(float a, float b) => Math.Max(Math.Abs(a), Math.Abs(b));

        // First entry of a ray (unit d) into a sphere; false when it starts inside or misses.
        internal static bool CastSphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
        {
            Vector3 oc = o - c;
            float b = Vector3.Dot(oc, d), cc = oc.sqrMagnitude - r * r, disc = b * b - cc;
            t = -b - (float)Math.Sqrt(Math.Max(disc, 0));
            return cc > 0 && disc >= 0 && t >= 0;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Quaternion q = transform.rotation;
                Vector3 h = Vector3.Scale(size * 0.5f, transform.lossyScale), e = Vector3.zero;
                Vector3[] ax = { q * new Vector3(h.x, 0, 0), q * new Vector3(0, h.y, 0), q * new Vector3(0, 0, h.z) };
                foreach (Vector3 a in ax) e += new Vector3(Math.Abs(a.x), Math.Abs(a.y), Math.Abs(a.z));
                return new Bounds(transform.TransformPoint(center), e * 2);
            }
        }

        public override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 l = transform.InverseTransformPoint(p), h = size * 0.5f;
            return transform.TransformPoint(Vector3.Min(Vector3.Max(l, center - h), center + h));
        }

        // Slab test in the box's local space; t stays a world distance because d is carried over unnormalised.
        internal override bool Cast(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            Vector3 lo = transform.InverseTransformPoint(o), ld = transform.InverseTransformPoint(o + d) - lo;
            Vector3 mn = center - size * 0.5f, mx = center + size * 0.5f;
            float tin = float.NegativeInfinity, tout = float.PositiveInfinity;
            int axis = -1;
            t = 0; n = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ld[i]) < 1e-12f)
                {
                    if (lo[i] < mn[i] || lo[i] > mx[i]) return false;
                    continue;
                }
                float t1 = (mn[i] - lo[i]) / ld[i], t2 = (mx[i] - lo[i]) / ld[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tin) { tin = t1; axis = i; }
                tout = Math.Min(tout, t2);
            }
            if (axis < 0 || tin > tout || tin < 0) return false;
            Vector3 ln = Vector3.zero;
            ln[axis] = ld[axis] > 0 ? -1 : 1;
            t = tin;
            n = transform.TransformDirection(ln);
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        Vector3 C => transform.TransformPoint(center);
        float R { get { Vector3 s = transform.lossyScale; return radius * MaxAbs(MaxAbs(s.x, s.y), s.z); } }
        public override Bounds bounds => new Bounds(C, Vector3.one * (2 * R));

        public override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 c = C, v = p - c;
            float r = R;
            return v.sqrMagnitude <= r * r ? p : c + v.normalized * r;
        }

        internal override bool Cast(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            Vector3 c = C;
            bool ok = CastSphere(o, d, c, R, out t);
            n = o + d * t - c;
            return ok;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2;
        public int direction { get; set; } = 1; // 0 = X, 1 = Y, 2 = Z

        // World end points of the core segment and the world radius.
        void Segment(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = transform.lossyScale, ax = Vector3.zero;
            ax[direction] = 1;
            r = radius * MaxAbs(s[(direction + 1) % 3], s[(direction + 2) % 3]);
            float half = Math.Max(height * Math.Abs(s[direction]) / 2 - r, 0);
            Vector3 c = transform.TransformPoint(center), w = transform.TransformDirection(ax) * half;
            a = c - w; b = c + w;
        }

        static Vector3 OnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float l = ab.sqrMagnitude;
            return l < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
        }

        public override Bounds bounds
        {
            get
            {
                Segment(out Vector3 a, out Vector3 b, out float r);
                Bounds bb = new Bounds(a, Vector3.zero);
                bb.Encapsulate(b);
                bb.extents += Vector3.one * r;
                return bb;
            }
        }

        public override Vector3 ClosestPoint(Vector3 p)
        {
            Segment(out Vector3 a, out Vector3 b, out float r);
            Vector3 q = OnSegment(a, b, p), v = p - q;
            return v.sqrMagnitude <= r * r ? p : q + v.normalized * r;
        }

        // Entry into the side cylinder within the segment, or into either end sphere, whichever comes first.
        internal override bool Cast(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            Segment(out Vector3 a, out Vector3 b, out float r);
            t = float.PositiveInfinity; n = Vector3.zero;
            if ((o - OnSegment(a, b, o)).sqrMagnitude < r * r) return false;
            Vector3 ab = b - a;
            float len = ab.magnitude;
            if (len > 1e-6f)
            {
                Vector3 u = ab / len, oc = o - a;
                Vector3 dp = d - u * Vector3.Dot(d, u), op = oc - u * Vector3.Dot(oc, u);
                float qa = dp.sqrMagnitude, qb = 2 * Vector3.Dot(op, dp), qc = op.sqrMagnitude - r * r, disc = qb * qb - 4 * qa * qc;
                if (qa > 1e-12f && disc >= 0)
                {
                    float tc = (-qb - (float)Math.Sqrt(disc)) / (2 * qa), s = Vector3.Dot(oc + d * tc, u);
                    if (tc >= 0 && s >= 0 && s <= len) { t = tc; n = op + dp * tc; }
                }
            }
            foreach (Vector3 c in new[] { a, b })
                if (CastSphere(o, d, c, r, out float ts) && ts < t) { t = ts; n = o + d * ts - c; }
            return t < float.PositiveInfinity;
        }
    }

    // Takes rays only, on its triangles, from either side.
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        public override Bounds bounds
        {
            get
            {
                Vector3[] v = sharedMesh?.vertices;
                if (v == null || v.Length == 0) return new Bounds(transform.position, Vector3.zero);
                Bounds b = new Bounds(transform.TransformPoint(v[0]), Vector3.zero);
                foreach (Vector3 p in v) b.Encapsulate(transform.TransformPoint(p));
                return b;
            }
        }

        // Triangles are tested in local space (t stays a world distance); only the hit triangle is taken to world space.
        internal override bool Cast(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            t = float.PositiveInfinity; n = Vector3.zero;
            Vector3[] v = sharedMesh?.vertices;
            int[] tri = sharedMesh?.triangles;
            if (v == null || tri == null) return false;
            Vector3 lo = transform.InverseTransformPoint(o), ld = transform.InverseTransformPoint(o + d) - lo;
            int best = -1;
            for (int i = 0; i + 2 < tri.Length; i += 3)
            {
                Vector3 p0 = v[tri[i]], e1 = v[tri[i + 1]] - p0, e2 = v[tri[i + 2]] - p0, pv = Vector3.Cross(ld, e2);
                float det = Vector3.Dot(e1, pv);
                if (Math.Abs(det) < 1e-12f) continue;
                Vector3 tv = lo - p0, qv = Vector3.Cross(tv, e1);
                float bu = Vector3.Dot(tv, pv) / det, bv = Vector3.Dot(ld, qv) / det, tt = Vector3.Dot(e2, qv) / det;
                if (bu < 0 || bv < 0 || bu + bv > 1 || tt < 0 || tt >= t) continue;
                t = tt; best = i;
            }
            if (best < 0) return false;
            Vector3 w0 = transform.TransformPoint(v[tri[best]]);
            n = Vector3.Cross(transform.TransformPoint(v[tri[best + 1]]) - w0, transform.TransformPoint(v[tri[best + 2]]) - w0);
            // The normal is turned to face the ray, so a triangle is hit from its back as well;
            // Unity, with Physics.queriesHitBackfaces left at its default of false, skips back
            // faces of a mesh collider.
            if (Vector3.Dot(n, d) > 0) n = -n;
            return true;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        // The rigidbody's transform when the collider has one, else the collider's own.
        public Transform transform { get { Rigidbody rb = rigidbody; return rb != null ? rb.transform : collider != null ? collider.transform : null; } }
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
        public Collider thisCollider, otherCollider;
    }

    // Seen from the receiver: everything describes the other collider; contact normals point from it towards the receiver.
    public class Collision
    {
        public Collider collider { get; internal set; }
        public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
        public Vector3 relativeVelocity { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Rigidbody rigidbody => collider.attachedRigidbody;
        public Transform transform { get { Rigidbody rb = rigidbody; return rb != null ? rb.transform : collider.transform; } }
    }
}
