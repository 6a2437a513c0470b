// Stand-in for Unity's 2D physics, kept plain: bodies fall by gravity and move by their
// velocity; a solid collider without a body (or with a kinematic one) stops them, while bodies
// pass through each other; axis-aligned box overlaps raise the trigger messages. Not Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);

        static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        static readonly List<Collider2D> colliders = new List<Collider2D>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Register(Component c)
        {
            if (c is Rigidbody2D body) bodies.Add(body);
            if (c is Collider2D collider) colliders.Add(collider);
        }

        internal static void Forget()
        {
            bodies.RemoveAll(b => b.destroyed);
            colliders.RemoveAll(c => c.destroyed);
        }

        internal static void Reset()
        {
            bodies.Clear();
            colliders.Clear();
            touching.Clear();
            gravity = new Vector2(0, -9.81f);
        }

        /// <summary>
        /// One fixed step: moves the bodies, then sends OnTriggerEnter2D for each overlap that begins
        /// and OnTriggerExit2D for each that ends, to the behaviours of both objects. A pair counts
        /// when one collider is a trigger and one has a body, and not both the same body.
        /// </summary>
        internal static void Step(float dt)
        {
            var live = colliders.Where(c => c.gameObject.activeInHierarchy).Select(c => (c, body: c.attachedRigidbody)).ToArray();
            var walls = live.Where(l => !l.c.isTrigger && (l.body is null || l.body.isKinematic)).Select(l => l.c.Bounds()).ToArray();
            foreach (var body in bodies.ToArray())
            {
                if (!body.gameObject.activeInHierarchy) continue;
                var solid = body.isKinematic ? null : body.gameObject.GetComponent<Collider2D>();
                Box before = solid ? solid.Bounds() : default;
                if (!body.isKinematic) body.velocity += (gravity * body.gravityScale + body.force / body.mass) * dt;
                body.force = default;
                body.transform.position += (Vector3)(body.velocity * dt);
                if (solid && !solid.isTrigger)
                    foreach (var wall in walls) Stop(body, solid, before, wall);
            }
            var boxes = live.Select(l => (l.c, l.body, box: l.c.Bounds())).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            var begun = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < boxes.Length; i++)
                for (int j = i + 1; j < boxes.Length; j++)
                {
                    var (a, ab, abox) = boxes[i];
                    var (b, bb, bbox) = boxes[j];
                    if (!a.isTrigger && !b.isTrigger || ab is null && bb is null || ReferenceEquals(ab, bb) || !abox.Overlaps(bbox)) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b))) begun.Add((a, b));
                }
            var ended = touching.Where(p => !now.Contains(p)).ToArray();
            touching = now;
            foreach (var (a, b) in begun) Send(a, b, "OnTriggerEnter2D");
            foreach (var (a, b) in ended) Send(a, b, "OnTriggerExit2D");
        }

        /// <summary>
        /// Moves a body back out of a wall it went into, on the side it came from, and takes away
        /// its velocity into the wall; one that was inside already leaves by the shortest way.
        /// </summary>
        static void Stop(Rigidbody2D body, Collider2D solid, Box before, Box wall)
        {
            Box now = solid.Bounds();
            if (!now.Overlaps(wall)) return;
            float up = wall.y1 - now.y0, down = now.y1 - wall.y0, right = wall.x1 - now.x0, left = now.x1 - wall.x0;
            bool fromAbove = before.y0 >= wall.y1 - 1e-3f, fromBelow = before.y1 <= wall.y0 + 1e-3f;
            bool fromRight = before.x0 >= wall.x1 - 1e-3f, fromLeft = before.x1 <= wall.x0 + 1e-3f;
            if (!(fromAbove || fromBelow || fromRight || fromLeft))
            {
                float least = Math.Min(Math.Min(up, down), Math.Min(right, left));
                fromAbove = least == up; fromBelow = least == down; fromRight = least == right; fromLeft = least == left;
            }
            Vector2 v = body.velocity;
            Vector3 shift;
            if (fromAbove || fromBelow)
            {
                shift = new Vector3(0, fromAbove ? up : -down);
                if (fromAbove ? v.y < 0 : v.y > 0) v.y = 0;
            }
            else
            {
                shift = new Vector3(fromRight ? right : -left, 0);
                if (fromRight ? v.x < 0 : v.x > 0) v.x = 0;
            }
            body.velocity = v;
            body.transform.position += shift;
        }

        static void Send(Collider2D a, Collider2D b, string message)
        {
            if (message == "OnTriggerEnter2D" && !(a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy)) return;
            EnginePlayer.SendTo(a.gameObject, message, b);
            EnginePlayer.SendTo(b.gameObject, message, a);
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        public float mass = 1;
        public bool isKinematic;
        internal Vector2 force;

        /// <summary>A force over the next fixed step.</summary>
        public void AddForce(Vector2 force) => this.force += force;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        /// <summary>The body on this object or the nearest parent.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var body = t.gameObject.GetComponent<Rigidbody2D>();
                    if (body) return body;
                }
                return null;
            }
        }

        /// <summary>World bounds, axis-aligned.</summary>
        internal virtual Box Bounds() => Box(default);

        internal Box Box(Vector2 size)
        {
            Vector3 s = transform.lossyScale, centre = transform.TransformPoint(offset);
            Quaternion q = transform.rotation;
            Vector3 rx = q * new Vector3(size.x * s.x / 2, 0), ry = q * new Vector3(0, size.y * s.y / 2);
            float ex = Math.Abs(rx.x) + Math.Abs(ry.x), ey = Math.Abs(rx.y) + Math.Abs(ry.y);
            return new Box { x0 = centre.x - ex, y0 = centre.y - ey, x1 = centre.x + ex, y1 = centre.y + ey };
        }
    }

    internal struct Box
    {
        public float x0, y0, x1, y1;
        public bool Overlaps(Box o) => x0 <= o.x1 && o.x0 <= x1 && y0 <= o.y1 && o.y0 <= y1;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Box Bounds() => Box(size);
    }
}
