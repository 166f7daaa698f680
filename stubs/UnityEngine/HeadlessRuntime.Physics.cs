// The engine stand-in's plain 2D physics step: gravity, forces, stopping at solid colliders without a body, contact enter messages.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static partial class HeadlessRuntime
    {
        private static (Collider2D, Collider2D) Key(Collider2D a, Collider2D b)
        {
            return a.id < b.id ? (a, b) : (b, a);
        }

        // Passed to Destroy, or lying under an object that is: out of physics until the end-of-frame destroy.
        private static bool Doomed(Component c)
        {
            if (toDestroy.Contains(c))
            {
                return true;
            }
            for (Transform t = c.transform; t is not null; t = t.parentTransform)
            {
                if (toDestroy.Contains(t.owner))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool InPhysics(Component c)
        {
            return Alive(c) && !Doomed(c);
        }

        /// <summary>
        /// This is one plain pass, not Unity's physics solver. Each body moves in turn and is
        /// blocked only by non-trigger colliders that have no body. A blocked body stops dead, with
        /// no bounce, no friction and no pushing between bodies.
        /// </summary>
        private static void PhysicsStep()
        {
            float dt = Time.fixedDeltaTime;
            List<Collider2D> cols = components.OfType<Collider2D>().Where(c => InPhysics(c) && c.enabled).ToList();
            var bodyOf = cols.ToDictionary(c => c, c => c.attachedBody);
            var blocked = new HashSet<(Collider2D, Collider2D)>();
            foreach (Rigidbody2D rb in components.OfType<Rigidbody2D>().ToArray())
            {
                if (!InPhysics(rb))
                {
                    continue;
                }
                Vector2 v = rb.velocity;
                if (!rb.isKinematic)
                {
                    v += rb.force * (dt / rb.mass);
                    // Gravity is fixed at -9.81 on y, whereas Unity takes it from
                    // Physics2D.gravity, which can be changed.
                    v.y += -9.81f * rb.gravityScale * dt;
                }
                rb.force = Vector2.zero;
                rb.velocity = v;
                rb.moved = false;
                Vector3 delta = new Vector3(v.x * dt, v.y * dt, 0);
                if (delta.x == 0 && delta.y == 0)
                {
                    continue;
                }
                Transform tr = rb.transform;
                Vector3 from = tr.position;
                var pairs = new List<(Collider2D, Collider2D)>();
                if (!rb.isKinematic)
                {
                    foreach (Collider2D mine in cols.Where(c => !c.isTrigger && bodyOf[c] == rb))
                    {
                        foreach (Collider2D solid in cols.Where(c => !c.isTrigger && bodyOf[c] == null))
                        {
                            if (!Collider2D.Overlap(mine, solid))
                            {
                                pairs.Add((mine, solid));
                            }
                        }
                    }
                }
                tr.position = from + delta;
                List<(Collider2D, Collider2D)> hits = pairs.Where(p => Collider2D.Overlap(p.Item1, p.Item2)).ToList();
                if (hits.Count == 0)
                {
                    rb.moved = true;
                    continue;
                }
                // Stop where it touches: the largest part of the move that overlaps nothing new.
                float lo = 0, hi = 1;
                for (int i = 0; i < 10; i++)
                {
                    float mid = (lo + hi) / 2;
                    tr.position = from + delta * mid;
                    if (hits.Any(p => Collider2D.Overlap(p.Item1, p.Item2)))
                    {
                        hi = mid;
                    }
                    else
                    {
                        lo = mid;
                    }
                }
                tr.position = from + delta * lo;
                rb.velocity = Vector2.zero;
                foreach (var (a, b) in hits)
                {
                    blocked.Add(Key(a, b));
                }
            }

            var touching = new HashSet<(Collider2D, Collider2D)>();
            var enters = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Count; i++)
            {
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Rigidbody2D bi = bodyOf[cols[i]], bj = bodyOf[cols[j]];
                    if ((bi == null && bj == null) || bi == bj)
                    {
                        continue;
                    }
                    var key = Key(cols[i], cols[j]);
                    if (blocked.Contains(key) || Collider2D.Overlap(cols[i], cols[j]))
                    {
                        touching.Add(key);
                        if (!contacts.Contains(key))
                        {
                            enters.Add(key);
                        }
                    }
                }
            }
            contacts = touching;
            // Only enter messages are sent. Unity also sends OnCollisionStay2D, OnCollisionExit2D,
            // OnTriggerStay2D and OnTriggerExit2D, none of which is produced here.
            foreach (var (a, b) in enters)
            {
                if (!InPhysics(a) || !InPhysics(b) || !a.enabled || !b.enabled)
                {
                    continue;
                }
                if (a.isTrigger || b.isTrigger)
                {
                    SendToObject(a.owner, "OnTriggerEnter2D", typeof(Collider2D), b);
                    SendToObject(b.owner, "OnTriggerEnter2D", typeof(Collider2D), a);
                }
                else
                {
                    SendToObject(a.owner, "OnCollisionEnter2D", typeof(Collision2D), new Collision2D(b));
                    SendToObject(b.owner, "OnCollisionEnter2D", typeof(Collision2D), new Collision2D(a));
                }
            }
        }
    }
}
