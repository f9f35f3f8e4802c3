// Stand-in for Unity's 2D physics (UnityEngine): rigidbodies moved by their forces, circle and box
// colliders, overlap queries, raycasts and trigger messages. It resolves no collisions and has no
// gravity, as a top-down game sets it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public float mass = 1f;
        public float drag;
        public Vector2 velocity;
        Vector2 force;

        public void AddForce(Vector2 force) => this.force += force;

        /// <summary>Integrates as Box2D does: the force into the velocity, then drag, then the position.</summary>
        internal void step(float dt)
        {
            velocity = (velocity + force / mass * dt) * (1f / (1f + dt * drag));
            force = new Vector2(0f, 0f);
            transform.position += (Vector3)(velocity * dt);
        }
    }

    /// <summary>A collider's place in the world: a circle (radius in extents.x) or a box.</summary>
    internal struct Shape
    {
        public Vector2 centre, extents;
        public bool circle;

        public bool overlaps(Shape other)
        {
            if (!circle && other.circle)
                return other.overlaps(this);
            if (circle && other.circle)
                return (centre - other.centre).sqrMagnitude < (extents.x + other.extents.x) * (extents.x + other.extents.x);
            if (circle)
                return (centre - other.closest(centre)).sqrMagnitude <= extents.x * extents.x;
            return MathF.Abs(centre.x - other.centre.x) < extents.x + other.extents.x && MathF.Abs(centre.y - other.centre.y) < extents.y + other.extents.y;
        }

        public Vector2 closest(Vector2 p) => new Vector2(Math.Clamp(p.x, centre.x - extents.x, centre.x + extents.x), Math.Clamp(p.y, centre.y - extents.y, centre.y + extents.y));

        /// <summary>How far along a unit direction a ray from origin meets this shape: 0 from inside, NaN for a miss.</summary>
        public float entry(Vector2 origin, Vector2 direction)
        {
            if (circle)
            {
                Vector2 m = origin - centre;
                float b = m.x * direction.x + m.y * direction.y, c = m.sqrMagnitude - extents.x * extents.x;
                return c <= 0f ? 0f : b > 0f || b * b < c ? float.NaN : -b - MathF.Sqrt(b * b - c);
            }
            float near = 0f, far = float.PositiveInfinity;
            for (int axis = 0; axis < 2; axis++)
            {
                float o = axis == 0 ? origin.x : origin.y, d = axis == 0 ? direction.x : direction.y;
                float min = (axis == 0 ? centre.x - extents.x : centre.y - extents.y) - o, max = (axis == 0 ? centre.x + extents.x : centre.y + extents.y) - o;
                if (MathF.Abs(d) < 1e-9f)
                {
                    if (min > 0f || max < 0f)
                        return float.NaN;
                    continue;
                }
                near = MathF.Max(near, MathF.Min(min / d, max / d));
                far = MathF.Min(far, MathF.Max(min / d, max / d));
            }
            return near <= far ? near : float.NaN;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal abstract Shape shape();
        internal Vector2 centre => transform.position + (Vector3)Vector3.Scale(offset, transform.lossyScale);
        internal Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal bool live => enabled && gameObject.activeInHierarchy;

        public bool OverlapPoint(Vector2 point) => live && shape().overlaps(new Shape { centre = point, circle = true });
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Shape shape()
        {
            Vector3 scale = transform.lossyScale;
            return new Shape { centre = centre, extents = new Vector2(radius * MathF.Max(MathF.Abs(scale.x), MathF.Abs(scale.y)), 0f), circle = true };
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override Shape shape()
        {
            Vector3 scale = transform.lossyScale;
            return new Shape { centre = centre, extents = new Vector2(MathF.Abs(size.x * scale.x) / 2f, MathF.Abs(size.y * scale.y) / 2f) };
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
        public Transform transform;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        internal static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        /// <summary>The pairs given to IgnoreCollision; the stand-in resolves no collisions, so it only records them.</summary>
        public static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();

        static IEnumerable<Collider2D> colliders() => Engine.active<Collider2D>().Where(c => c.enabled);

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2) => ignored.Add((collider1, collider2));

        static Collider2D[] overlapping(Shape area) => colliders().Where(c => c.shape().overlaps(area)).ToArray();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) => overlapping(new Shape { centre = point, extents = new Vector2(radius, 0f), circle = true });

        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB) => overlapping(new Shape { centre = (pointA + pointB) / 2f, extents = new Vector2(MathF.Abs(pointA.x - pointB.x) / 2f, MathF.Abs(pointA.y - pointB.y) / 2f) });

        /// <summary>The nearest collider along the ray within distance whose layer is in layerMask.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            // A miss returns no collider but keeps distance at the given maximum, whereas a missed
            // RaycastHit2D in Unity holds zero distance.
            var hit = new RaycastHit2D { distance = distance };
            foreach (Collider2D c in colliders().Where(c => (1 << c.gameObject.layer & layerMask) != 0))
            {
                float along = c.shape().entry(origin, direction.normalized);
                if (along <= hit.distance)
                    hit = new RaycastHit2D { collider = c, distance = along, transform = c.attachedRigidbody ? c.attachedRigidbody.transform : c.transform };
            }
            return hit;
        }

        /// <summary>
        /// One physics step: moves the rigidbodies, then sends OnTriggerEnter2D and OnTriggerExit2D
        /// for pairs with a trigger and a rigidbody that start or stop overlapping.
        /// </summary>
        internal static void step(float dt)
        {
            foreach (Rigidbody2D body in Engine.active<Rigidbody2D>())
                body.step(dt);
            var all = colliders().Select(c => (collider: c, shape: c.shape(), body: c.attachedRigidbody)).OrderBy(c => c.shape.centre.x - c.shape.extents.x).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length && all[j].shape.centre.x - all[j].shape.extents.x < all[i].shape.centre.x + all[i].shape.extents.x; j++)
                {
                    var (a, b) = (all[i], all[j]);
                    if ((a.collider.isTrigger || b.collider.isTrigger) && (a.body || b.body) && a.body != b.body && a.shape.overlaps(b.shape))
                        now.UnionWith(new[] { (a.collider, b.collider), (b.collider, a.collider) });
                }
            // Only enter and exit are sent; Unity also sends OnTriggerStay2D on each step while a
            // pair overlaps, which this stub never does.
            foreach (var (a, b) in now.Where(p => !touching.Contains(p)).ToList())
                message("OnTriggerEnter2D", a, b);
            // A pair that ends because one side was disabled or deactivated gets no
            // OnTriggerExit2D here, since message needs both colliders live; Unity sends that exit
            // by default through Physics2D.callbacksOnDisable.
            foreach (var (a, b) in touching.Where(p => !now.Contains(p)).ToList())
                message("OnTriggerExit2D", a, b);
            touching.Clear();
            touching.UnionWith(now.Where(p => p.Item1.live && p.Item2.live));
        }

        /// <summary>Sent to the scripts on the first collider's object while both colliders are active and enabled.</summary>
        static void message(string name, Collider2D receiver, Collider2D other)
        {
            if (receiver.live && other.live)
                Engine.sendToScripts(receiver.gameObject, name, other);
        }
    }
}
