// Stand-in for the Unity engine's 2D physics, written from the game's calls: axis-aligned boxes,
// gravity and forces, bodies stopped by solid colliders, trigger and collision enter messages,
// and the box cast and circle overlap queries.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
        public float gravityScale = 1f;
        public float mass = 1f;
        public bool simulated = true;
        internal Vector2 force;

        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse) linearVelocity += f / mass;
            else force += f;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public abstract Bounds bounds { get; }
        internal Rigidbody2D body => GetComponentInParent<Rigidbody2D>();
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                // The box is centred on the transform with no offset and no rotation, where
                // Unity's BoxCollider2D bounds follow the collider's offset and the object's
                // rotation.
                return new Bounds(transform.position, new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0f));
            }
        }
    }

    public sealed class Collision2D
    {
        internal Collision2D(GameObject other) { gameObject = other; }

        public GameObject gameObject { get; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 normal;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        private const float Skin = 0.01f;
        internal static readonly Vector2 gravity = new Vector2(0f, -9.81f);
        internal static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        // Enabled colliders on live objects whose layer is in the mask; a body that is not
        // simulated takes its colliders out.
        private static List<Collider2D> Colliders(int layerMask)
        {
            return Object.FindObjectsByType<Collider2D>(FindObjectsSortMode.None)
                .Where(c => c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0 && (c.body == null || c.body.simulated))
                .ToList();
        }

        private static bool Overlap(Bounds a, Bounds b, float grow)
        {
            return a.min.x < b.max.x + grow && b.min.x < a.max.x + grow && a.min.y < b.max.y + grow && b.min.y < a.max.y + grow;
        }

        internal static void Simulate(float dt)
        {
            List<Collider2D> solids = Colliders(~0).Where(c => !c.isTrigger).ToList();
            foreach (Rigidbody2D rb in Object.FindObjectsByType<Rigidbody2D>(FindObjectsSortMode.None).Where(b => b.simulated))
            {
                rb.linearVelocity += (gravity * rb.gravityScale + rb.force / rb.mass) * dt;
                rb.force = Vector2.zero;
                List<Collider2D> own = solids.Where(c => c.body == rb).ToList();
                List<Collider2D> others = solids.Except(own).ToList();
                MoveAxis(rb, own, others, new Vector2(rb.linearVelocity.x * dt, 0f));
                MoveAxis(rb, own, others, new Vector2(0f, rb.linearVelocity.y * dt));
            }

            // Enter messages go out once, when a pair starts to touch (solid) or overlap (trigger).
            var now = new HashSet<(Collider2D, Collider2D)>();
            List<Collider2D> all = Colliders(~0);
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    if (a.body == b.body) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!Overlap(a.bounds, b.bounds, trigger ? 0f : Skin)) continue;
                    now.Add((a, b));
                    if (contacts.Contains((a, b)) || !a.enabled || !b.enabled) continue;
                    if (trigger)
                    {
                        a.gameObject.SendMessage("OnTriggerEnter2D", b);
                        b.gameObject.SendMessage("OnTriggerEnter2D", a);
                    }
                    else
                    {
                        a.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(b.gameObject));
                        b.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(a.gameObject));
                    }
                }
            }
            // Pairs that stop touching are just dropped from the set, so no exit or stay messages
            // go out, unlike Unity, which sends OnTriggerExit2D, OnTriggerStay2D and their
            // collision counterparts.
            contacts = now;
        }

        // Moves along one axis, then pushes the body back out of any solid collider it entered
        // and stops it on that axis.
        private static void MoveAxis(Rigidbody2D rb, List<Collider2D> own, List<Collider2D> others, Vector2 delta)
        {
            if (delta.x == 0f && delta.y == 0f) return;
            rb.transform.position += (Vector3)delta;
            foreach (Collider2D other in others)
            {
                foreach (Collider2D c in own)
                {
                    Bounds a = c.bounds, b = other.bounds;
                    if (!Overlap(a, b, -1e-4f)) continue;
                    if (delta.x != 0f)
                    {
                        rb.transform.position += new Vector3(delta.x > 0f ? b.min.x - a.max.x : b.max.x - a.min.x, 0f, 0f);
                        rb.linearVelocity.x = 0f;
                    }
                    else
                    {
                        rb.transform.position += new Vector3(0f, delta.y > 0f ? b.min.y - a.max.y : b.max.y - a.min.y, 0f);
                        rb.linearVelocity.y = 0f;
                    }
                }
            }
        }

        // Sweeps the box along direction and returns the nearest collider it meets; a box that
        // starts inside one hits it at once, facing back along the cast.
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D best = default;
            float bestDistance = float.MaxValue;
            foreach (Collider2D c in Colliders(layerMask))
            {
                Bounds b = c.bounds;
                float enter = float.NegativeInfinity, exit = distance;
                Vector2 normal = -direction;
                bool miss = false;
                for (int axis = 0; axis < 2; axis++)
                {
                    float o = origin[axis], d = direction[axis];
                    float lo = ((Vector2)b.min)[axis] - size[axis] / 2f, hi = ((Vector2)b.max)[axis] + size[axis] / 2f;
                    if (Mathf.Abs(d) < 1e-6f)
                    {
                        miss |= o <= lo || o >= hi;
                        continue;
                    }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    if (Mathf.Min(t1, t2) > enter)
                    {
                        enter = Mathf.Min(t1, t2);
                        normal = axis == 0 ? new Vector2(-Mathf.Sign(d), 0f) : new Vector2(0f, -Mathf.Sign(d));
                    }
                    exit = Mathf.Min(exit, Mathf.Max(t1, t2));
                }
                if (miss || enter > exit || exit < 0f || Mathf.Max(enter, 0f) >= bestDistance) continue;
                bestDistance = Mathf.Max(enter, 0f);
                best = new RaycastHit2D { collider = c, normal = enter < 0f ? -direction : normal };
            }
            return best;
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) => OverlapCircleAll(point, radius, layerMask).FirstOrDefault();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            return Colliders(layerMask).Where(c =>
            {
                Bounds b = c.bounds;
                float dx = point.x - Mathf.Clamp(point.x, b.min.x, b.max.x), dy = point.y - Mathf.Clamp(point.y, b.min.y, b.max.y);
                return dx * dx + dy * dy <= radius * radius;
            }).ToArray();
        }
    }
}
