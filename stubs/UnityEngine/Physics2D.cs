// Stand-in for Unity's 2D physics: axis-aligned boxes and circles, shape queries, velocity moves, walls (colliders without a body) pushing bodies back out, and enter/stay/exit messages; no forces.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal virtual bool IsCircle => false;
        internal Vector2 Scale2 { get { Vector3 s = transform.lossyScale; return new Vector2(Math.Abs(s.x), Math.Abs(s.y)); } }
        internal Vector2 Center { get { Vector2 s = Scale2; return (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y); } }
        internal virtual Vector2 Half => Vector2.zero;
        internal virtual float Radius => 0f;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Vector2 Half { get { Vector2 s = Scale2; return new Vector2(size.x * s.x, size.y * s.y) * 0.5f; } }
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        /// <summary>
        /// A capsule is treated as a plain axis-aligned box of its size, unlike Unity, which rounds
        /// its ends.
        /// </summary>
        internal override Vector2 Half { get { Vector2 s = Scale2; return new Vector2(size.x * s.x, size.y * s.y) * 0.5f; } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override bool IsCircle => true;
        internal override float Radius => radius * Math.Max(Scale2.x, Scale2.y);
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
    }

    public struct ContactPoint2D
    {
        public Vector2 normal { get; internal set; }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; }
    }

    public struct Ray2D
    {
        public Vector2 origin;
        /// <summary>
        /// The direction is dropped, unlike Unity's Ray2D, which keeps a normalized direction.
        /// </summary>
        public Ray2D(Vector2 origin, Vector2 direction) { this.origin = origin; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public float distance { get; internal set; }
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        const float Eps = 1e-4f;
        static Dictionary<long, Contact> s_Pairs = new Dictionary<long, Contact>();

        static List<Collider2D> Live()
        {
            var list = new List<Collider2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>()) if (c.enabled) list.Add(c);
            return list;
        }

        /// <summary>
        /// The angle argument is ignored and the box stays axis-aligned, whereas Unity rotates the
        /// query box by it.
        /// </summary>
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle) =>
            Live().FindAll(c => c.IsCircle ? BoxCircle(point, size * 0.5f, c.Center, c.Radius, out _) : BoxBox(point, size * 0.5f, c.Center, c.Half, out _)).ToArray();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) =>
            Live().FindAll(c => c.IsCircle ? CircleCircle(point, radius, c.Center, c.Radius, out _) : BoxCircle(c.Center, c.Half, point, radius, out _)).ToArray();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
        {
            RaycastHit2D[] hits = RaycastAll(origin, direction, distance);
            return hits.Length > 0 ? hits[0] : default;
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
        {
            var hits = new List<RaycastHit2D>();
            Vector2 d = direction.normalized;
            foreach (Collider2D c in Live())
            {
                float t = c.IsCircle ? RayCircle(origin, d, c.Center, c.Radius) : RayBox(origin, d, c.Center, c.Half);
                if (t >= 0f && t <= distance) hits.Add(new RaycastHit2D { collider = c, distance = t });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        // Entry distance along the unit direction d (0 when the origin is inside), or -1 when missed.
        static float RayBox(Vector2 o, Vector2 d, Vector2 c, Vector2 h)
        {
            float tMin = 0f, tMax = float.PositiveInfinity;
            for (int i = 0; i < 2; i++)
            {
                float oi = i == 0 ? o.x - c.x : o.y - c.y, di = i == 0 ? d.x : d.y, hi = i == 0 ? h.x : h.y;
                if (Math.Abs(di) < 1e-8f) { if (Math.Abs(oi) > hi) return -1f; continue; }
                float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
                if (tMin > tMax) return -1f;
            }
            return tMin;
        }

        static float RayCircle(Vector2 o, Vector2 d, Vector2 c, float r)
        {
            Vector2 m = o - c;
            float cc = Vector2.Dot(m, m) - r * r;
            if (cc <= 0f) return 0f;
            float b = Vector2.Dot(m, d), disc = b * b - cc;
            if (b > 0f || disc < 0f) return -1f;
            return -b - (float)Math.Sqrt(disc);
        }

        // Each test returns the normal pointing from the second shape towards the first, as long as the penetration depth.
        static bool BoxBox(Vector2 ca, Vector2 ha, Vector2 cb, Vector2 hb, out Vector2 n)
        {
            Vector2 dc = ca - cb;
            float px = ha.x + hb.x - Math.Abs(dc.x), py = ha.y + hb.y - Math.Abs(dc.y);
            n = px < py ? new Vector2(dc.x < 0 ? -px : px, 0) : new Vector2(0, dc.y < 0 ? -py : py);
            return px > Eps && py > Eps;
        }

        static bool CircleCircle(Vector2 ca, float ra, Vector2 cb, float rb, out Vector2 n)
        {
            Vector2 dc = ca - cb;
            n = (dc.sqrMagnitude > 1e-12f ? dc.normalized : Vector2.up) * (ra + rb - dc.magnitude);
            return dc.magnitude < ra + rb - Eps;
        }

        static bool BoxCircle(Vector2 cb, Vector2 h, Vector2 cc, float r, out Vector2 n)
        {
            Vector2 p = new Vector2(Mathf.Clamp(cc.x, cb.x - h.x, cb.x + h.x), Mathf.Clamp(cc.y, cb.y - h.y, cb.y + h.y));
            Vector2 dc = p - cc;
            if (dc.sqrMagnitude < 1e-12f) BoxBox(cb, h, cc, new Vector2(r, r), out n);
            else n = dc.normalized * (r - dc.magnitude);
            return dc.magnitude < r - Eps;
        }

        static bool Overlap(Collider2D a, Collider2D b, out Vector2 n)
        {
            if (a.IsCircle && b.IsCircle) return CircleCircle(a.Center, a.Radius, b.Center, b.Radius, out n);
            if (!a.IsCircle && !b.IsCircle) return BoxBox(a.Center, a.Half, b.Center, b.Half, out n);
            if (a.IsCircle) { bool hit = BoxCircle(b.Center, b.Half, a.Center, a.Radius, out n); n = -n; return hit; }
            return BoxCircle(a.Center, a.Half, b.Center, b.Radius, out n);
        }

        // Called once a frame by the engine loop, after FixedUpdate.
        internal static void StepFrame()
        {
            foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>())
                if (rb.velocity != Vector2.zero) rb.transform.position += (Vector3)(rb.velocity * Time.fixedDeltaTime);

            List<Collider2D> cols = Live();
            var bodies = cols.ConvertAll(c => c.attachedRigidbody);
            var now = new Dictionary<long, Contact>();
            for (int i = 0; i < cols.Count; i++)
            {
                if (bodies[i] == null) continue;
                for (int j = 0; j < cols.Count; j++)
                {
                    // Pairs of two bodies are still reported, but only walls push, so two solid
                    // bodies pass through each other, whereas Unity separates overlapping dynamic
                    // bodies.
                    if (j == i || bodies[j] == bodies[i] || (bodies[j] != null && j < i)) continue;
                    Collider2D a = cols[i], b = cols[j];
                    if (!Overlap(a, b, out Vector2 n)) continue;
                    // a wall pushes a body's solid collider back out along the contact normal
                    if (bodies[j] == null && !a.isTrigger && !b.isTrigger) bodies[i].transform.position += (Vector3)n;
                    n = n.normalized;
                    if (a.GetInstanceID() > b.GetInstanceID()) { (a, b) = (b, a); n = -n; }
                    now[((long)a.GetInstanceID() << 32) | (uint)b.GetInstanceID()] = new Contact { a = a, b = b, trigger = a.isTrigger || b.isTrigger, normal = n };
                }
            }
            // Only trigger pairs ever get an exit message, and a solid contact that ends sends
            // nothing, unlike Unity, which sends OnCollisionExit2D.
            foreach (var old in s_Pairs)
                if (old.Value.trigger && (!now.TryGetValue(old.Key, out Contact c) || !c.trigger) && old.Value.a && old.Value.b)
                    SendBoth("OnTriggerExit2D", old.Value);
            foreach (var p in now)
            {
                bool stay = s_Pairs.TryGetValue(p.Key, out Contact was) && was.trigger == p.Value.trigger;
                // A trigger pair that persists sends nothing, so OnTriggerStay2D is never raised,
                // while Unity raises it repeatedly for as long as the triggers overlap.
                if (!(stay && p.Value.trigger)) SendBoth(p.Value.trigger ? "OnTriggerEnter2D" : stay ? "OnCollisionStay2D" : "OnCollisionEnter2D", p.Value);
            }
            s_Pairs = now;
        }

        struct Contact { public Collider2D a, b; public bool trigger; public Vector2 normal; }

        static void SendBoth(string msg, Contact c)
        {
            Send(msg, c.a, c.trigger ? c.b : new Collision2D { collider = c.b, contacts = new[] { new ContactPoint2D { normal = c.normal } } });
            Send(msg, c.b, c.trigger ? c.a : new Collision2D { collider = c.a, contacts = new[] { new ContactPoint2D { normal = -c.normal } } });
        }

        static void Send(string msg, Collider2D self, object arg)
        {
            if (!self || !self.gameObject.activeInHierarchy) return;
            self.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody2D rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) rb.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
