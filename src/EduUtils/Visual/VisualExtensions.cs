using UnityEngine;

namespace EduUtils
{
    namespace Visual
    {
        /// <summary>
        /// Extension methods for game objects and transforms.
        /// </summary>
        public static class VisualExtensions
        {
            /// <summary>
            /// Returns the object's component of type T, adding one when it has none.
            /// </summary>
            public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
            {
                T component = gameObject.GetComponent<T>();
                if (component == null)
                {
                    component = gameObject.AddComponent<T>();
                }
                return component;
            }

            /// <summary>
            /// Sets the rotation about z in degrees: 0 up, 90 left, -90 right, 180 down.
            /// </summary>
            public static void set2DRotation(this Transform transform, float degrees)
            {
                transform.rotation = Quaternion.AngleAxis(degrees, new Vector3(0, 0, 1));
            }
        }
    }
}
