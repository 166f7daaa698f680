using UnityEngine;

namespace EduUtils
{
    namespace Events
    {
        /// <summary>
        /// Passes the contacts of its object on as events.
        /// </summary>
        public class ColliderEventSystem : MonoBehaviour
        {
            public delegate void ColliderDelegate(ColliderEventSystem eventTarget, Collider2D other);

            /// <summary>
            /// A trigger contact started; other is the collider touched.
            /// </summary>
            public event ColliderDelegate TriggerEntered;

            /// <summary>
            /// A solid contact started; other is the collider touched.
            /// </summary>
            public event ColliderDelegate ColliderEntered;

            void OnTriggerEnter2D(Collider2D other)
            {
                if (TriggerEntered != null)
                {
                    TriggerEntered(this, other);
                }
            }

            void OnCollisionEnter2D(Collision2D collision)
            {
                if (ColliderEntered != null)
                {
                    ColliderEntered(this, collision.collider);
                }
            }
        }
    }
}
