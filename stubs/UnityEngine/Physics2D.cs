// Stand-in for the game engine's plain 2D physics components: colliders with live world bounds, a simple rigid body, contact data.
using System;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        [SerializeField]
        private bool m_IsTrigger;
        [SerializeField]
        private Vector2 m_Offset;

        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Vector2 offset { get => m_Offset; set => m_Offset = value; }

        /// <summary>World-space box around the shape, from the current transform.</summary>
        public Bounds bounds => ComputeBounds();

        internal virtual Bounds ComputeBounds()
        {
            return new Bounds(transform.TransformPoint(offset), Vector3.zero);
        }

        /// <summary>The body that moves this collider: on its object or up the parent chain.</summary>
        internal Rigidbody2D attachedBody
        {
            get
            {
                for (Transform t = transform; t is not null; t = t.parentTransform)
                {
                    Rigidbody2D rb = t.gameObject.GetComponent<Rigidbody2D>();
                    if (rb != null)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }

        /// <summary>Strict overlap (touching is not overlapping).</summary>
        internal static bool Overlap(Collider2D p, Collider2D q)
        {
            if (p is CircleCollider2D && !(q is CircleCollider2D))
            {
                (p, q) = (q, p);
            }
            Bounds bp = p.bounds, bq = q.bounds;
            if (q is CircleCollider2D)
            {
                Vector3 cq = bq.center;
                float rq = bq.extents.x;
                if (p is CircleCollider2D)
                {
                    float r = bp.extents.x + rq, dx = bp.center.x - cq.x, dy = bp.center.y - cq.y;
                    return dx * dx + dy * dy < r * r - 1e-9f;
                }
                Vector3 lo = bp.min, hi = bp.max;
                float nx = Math.Clamp(cq.x, lo.x, hi.x) - cq.x, ny = Math.Clamp(cq.y, lo.y, hi.y) - cq.y;
                return nx * nx + ny * ny < rq * rq - 1e-9f;
            }
            Vector3 a0 = bp.min, a1 = bp.max, b0 = bq.min, b1 = bq.max;
            return a0.x < b1.x - 1e-6f && b0.x < a1.x - 1e-6f && a0.y < b1.y - 1e-6f && b0.y < a1.y - 1e-6f;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField]
        private Vector2 m_Size = new Vector2(1, 1);

        public Vector2 size { get => m_Size; set => m_Size = value; }

        internal override Bounds ComputeBounds()
        {
            Transform.Affine m = transform.WorldMatrix;
            float hx = size.x / 2, hy = size.y / 2;
            Vector3 c = m.Apply(offset);
            float ex = Math.Abs(m.a) * hx + Math.Abs(m.c) * hy, ey = Math.Abs(m.b) * hx + Math.Abs(m.d) * hy;
            return new Bounds(c, new Vector3(2 * ex, 2 * ey, 0));
        }
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField]
        private float m_Radius = 0.5f;

        public float radius { get => m_Radius; set => m_Radius = value; }

        internal override Bounds ComputeBounds()
        {
            Transform.Affine m = transform.WorldMatrix;
            float s = Math.Max((float)Math.Sqrt(m.a * m.a + m.b * m.b), (float)Math.Sqrt(m.c * m.c + m.d * m.d));
            float r = radius * s;
            return new Bounds(m.Apply(offset), new Vector3(2 * r, 2 * r, 0));
        }
    }

    /// <summary>A body moved by the physics step: gravity, velocity, forces; it stops when it runs into a solid collider without a body.</summary>
    public class Rigidbody2D : Component
    {
        [SerializeField]
        private float m_Mass = 1;
        [SerializeField]
        private float m_GravityScale = 1;
        [SerializeField]
        private bool m_IsKinematic;

        internal Vector2 force;
        internal bool moved;

        public Vector2 velocity { get; set; }
        public float mass { get => m_Mass; set => m_Mass = value; }
        public float gravityScale { get => m_GravityScale; set => m_GravityScale = value; }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }

        /// <summary>Force mode: changes the velocity by force / mass × fixedDeltaTime at the next physics step.</summary>
        public void AddForce(Vector2 f)
        {
            force += f;
        }

        /// <summary>At rest: it did not move in the last step, has no speed and no pending force.</summary>
        public bool IsSleeping()
        {
            return !moved && velocity.magnitude < 1e-4f && force.magnitude == 0;
        }
    }

    /// <summary>Contact data passed to OnCollisionEnter2D; collider is the other one.</summary>
    public class Collision2D
    {
        internal Collision2D(Collider2D other)
        {
            collider = other;
        }

        public Collider2D collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    /// <summary>The physics calls the scripts make.</summary>
    public static class Physics2D
    {
        /// <summary>Brings colliders up to date with moved transforms; nothing to do here, as bounds are live.</summary>
        public static void SyncTransforms()
        {
        }
    }
}
