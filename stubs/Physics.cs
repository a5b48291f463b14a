// Stand-in for Unity's 2D physics: axis-aligned colliders, gravity, push-out from static solids, contacts and queries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal abstract Vector2 half { get; }
        /// <summary>
        /// Offset and size ignore the transform's scale and rotation here, unlike Unity.
        /// </summary>
        internal Vector2 center => (Vector2)transform.position + offset;
        internal bool solidStatic => !isTrigger && GetComponent<Rigidbody2D>() == null;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override Vector2 half => size / 2;
    }

    /// <summary>
    /// Treated as its box.
    /// </summary>
    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(0.5f, 1);

        internal override Vector2 half => size / 2;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        /// <summary>
        /// Overlaps and raycasts treat the circle as a square with sides twice the radius, unlike
        /// Unity's round collider.
        /// </summary>
        internal override Vector2 half => new Vector2(radius, radius);
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float mass = 1;
        public float gravityScale = 1;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            velocity += force / mass * (mode == ForceMode2D.Impulse ? 1 : Time.fixedDeltaTime);
    }

    /// <summary>
    /// Data only: the joint's pull belongs to the solver and isn't simulated.
    /// </summary>
    public class SpringJoint2D : Behaviour
    {
        public bool enableCollision;
        public bool autoConfigureDistance = true;
        public float distance = 1;
        public float dampingRatio;
        public float frequency;
        public Vector2 connectedAnchor;
    }

    public class Collision2D
    {
        public readonly Collider2D collider;

        internal Collision2D(Collider2D collider) => this.collider = collider;

        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
    }

    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "Ground" };

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
        /// <summary>
        /// Unity ORs the bits of known names only; here they are summed, so GetMask("Ground",
        /// "Ground") gives 128, the bit of layer 7, and an unknown name adds 1 &lt;&lt; -1, which
        /// C# treats as 1 &lt;&lt; 31.
        /// </summary>
        public static int GetMask(params string[] layerNames) => layerNames.Sum(n => 1 << NameToLayer(n));
    }

    public static class Physics2D
    {
        const float gravity = -9.81f;
        static HashSet<(int, int)> touching = new HashSet<(int, int)>();

        static IEnumerable<Collider2D> Colliders(int layerMask = -1) => Engine.objects
            .Where(o => o.activeInHierarchy && (layerMask & (1 << o.layer)) != 0)
            .SelectMany(o => o.components).OfType<Collider2D>().Where(c => c.enabled);

        /// <summary>
        /// How far two colliders overlap along x and y; both positive means they overlap.
        /// </summary>
        static Vector2 Overlap(Collider2D a, Collider2D b)
        {
            Vector2 d = a.center - b.center;
            return new Vector2(a.half.x + b.half.x - MathF.Abs(d.x), a.half.y + b.half.y - MathF.Abs(d.y));
        }

        /// <summary>
        /// Gravity and velocity move each body; a solid body is pushed out of static solids along the shallowest
        /// axis, losing that velocity component. Pairs that start touching get their enter messages.
        /// </summary>
        internal static void Step(float dt)
        {
            Collider2D[] all = Colliders().ToArray();
            foreach (Rigidbody2D rb in Engine.Active<Rigidbody2D>())
            {
                rb.velocity += new Vector2(0, gravity * rb.gravityScale * dt);
                rb.transform.position += (Vector3)(rb.velocity * dt);
                foreach (Collider2D a in all.Where(c => c.gameObject == rb.gameObject && !c.isTrigger))
                {
                    // Bodies are only pushed out of static solids, so two bodies pass through each
                    // other, and angularVelocity is never applied, unlike Unity.
                    foreach (Collider2D s in all.Where(c => c.solidStatic))
                    {
                        Vector2 o = Overlap(a, s);
                        if (o.x <= 0 || o.y <= 0)
                            continue;
                        Vector2 away = a.center - s.center;
                        if (o.x < o.y)
                        {
                            rb.transform.position += new Vector3(MathF.Sign(away.x) * o.x, 0);
                            rb.velocity.x = 0;
                        }
                        else
                        {
                            rb.transform.position += new Vector3(0, MathF.Sign(away.y) * o.y);
                            rb.velocity.y = 0;
                        }
                    }
                }
            }

            // Only enter messages are sent; there is no Stay or Exit message as in Unity.
            HashSet<(int, int)> now = new HashSet<(int, int)>();
            for (int i = 0; i < all.Length; i++)
            {
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    Vector2 o = Overlap(a, b);
                    if (a.gameObject == b.gameObject || o.x < -1e-3f || o.y < -1e-3f || a.solidStatic && b.solidStatic
                        || a.GetComponent<Rigidbody2D>() == null && b.GetComponent<Rigidbody2D>() == null)
                        continue;
                    now.Add((a.id, b.id));
                    if (touching.Contains((a.id, b.id)))
                        continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    Notify(a, b, trigger);
                    Notify(b, a, trigger);
                }
            }
            touching = now;
        }

        static void Notify(Collider2D self, Collider2D other, bool trigger)
        {
            foreach (MonoBehaviour b in self.gameObject.components.OfType<MonoBehaviour>().ToArray())
                Engine.Send(b, trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", trigger ? other : new Collision2D(other));
        }

        /// <summary>
        /// The nearest collider in the mask along the ray, triggers included; from inside a collider the hit is at 0.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = -1)
        {
            Vector2 dir = direction.normalized;
            // With no hit, distance stays at the maximum given rather than Unity's 0; the default
            // mask of -1 also hits the Ignore Raycast layer, which Unity's default skips.
            RaycastHit2D best = new RaycastHit2D { distance = distance };
            foreach (Collider2D c in Colliders(layerMask))
            {
                float near = 0, far = float.PositiveInfinity;
                for (int axis = 0; axis < 2; axis++)
                {
                    float o = axis == 0 ? origin.x : origin.y, d = axis == 0 ? dir.x : dir.y;
                    float lo = (axis == 0 ? c.center.x - c.half.x : c.center.y - c.half.y) - o;
                    float hi = (axis == 0 ? c.center.x + c.half.x : c.center.y + c.half.y) - o;
                    if (MathF.Abs(d) < 1e-7f)
                    {
                        if (lo > 0 || hi < 0)
                            far = -1;
                        continue;
                    }
                    near = MathF.Max(near, MathF.Min(lo / d, hi / d));
                    far = MathF.Min(far, MathF.Max(lo / d, hi / d));
                }
                if (near <= far && near <= best.distance && (best.collider == null || near < best.distance))
                    best = new RaycastHit2D { collider = c, point = origin + dir * near, distance = near };
            }
            return best;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1) => Colliders(layerMask).Where(c =>
        {
            Vector2 d = new Vector2(MathF.Max(MathF.Abs(point.x - c.center.x) - c.half.x, 0), MathF.Max(MathF.Abs(point.y - c.center.y) - c.half.y, 0));
            return d.magnitude <= radius + 1e-3f;
        }).ToArray();
    }
}
