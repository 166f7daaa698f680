using UnityEngine;

namespace EduUtils
{
    namespace Visual
    {
        /// <summary>
        /// Geometry helpers for moving objects.
        /// </summary>
        public static class Geom
        {
            /// <summary>
            /// Pushes the object's Rigidbody2D with a force of the given magnitude, pointing from
            /// from towards towards.
            /// </summary>
            public static void launchObj(GameObject obj, Vector3 from, Vector3 towards, float force)
            {
                //The push is in the plane of the 2D physics, so z is left out.
                Vector2 direction = new Vector2(towards.x - from.x, towards.y - from.y).normalized;
                obj.GetComponent<Rigidbody2D>().AddForce(direction * force);
            }
        }
    }
}
