using UnityEngine;

namespace EduUtils
{
    namespace Common
    {
        /// <summary>
        /// Extension methods that turn objects in the 2D plane.
        /// </summary>
        public static class TransformExtensions2D
        {
            /// <summary>
            /// Turns the object about z so that its up (+y) points at worldPoint: 0 up, 90 left,
            /// -90 right, 180 down.
            /// </summary>
            public static void LookAt2D(this Transform transform, Vector3 worldPoint)
            {
                Vector3 position = transform.position;
                double radians = System.Math.Atan2(worldPoint.y - position.y, worldPoint.x - position.x);
                float degrees = (float)(radians * 180.0 / System.Math.PI) - 90f;
                transform.rotation = Quaternion.AngleAxis(degrees, new Vector3(0, 0, 1));
            }

            /// <summary>
            /// Turns the object about z so that its up (+y) points at the target's position.
            /// </summary>
            public static void LookAt2D(this Transform transform, Transform target)
            {
                transform.LookAt2D(target.position);
            }
        }
    }
}
