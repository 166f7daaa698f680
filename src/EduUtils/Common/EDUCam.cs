using UnityEngine;

namespace EduUtils
{
    namespace Common
    {
        /// <summary>
        /// The game's camera and the pointer position. Makes itself on first use.
        /// </summary>
        public class EDUCam : MonoBehaviour
        {
            private static EDUCam instance;

            /// <summary>
            /// The shared EDUCam, made when there is none (or it was destroyed).
            /// </summary>
            public static EDUCam Instance
            {
                get
                {
                    if (instance == null)
                    {
                        instance = new GameObject("EDUCam").AddComponent<EDUCam>();
                    }
                    return instance;
                }
            }

            /// <summary>
            /// The camera the game is seen through (the main camera).
            /// </summary>
            public Camera attachedCamera
            {
                get
                {
                    return Camera.main;
                }
            }

            /// <summary>
            /// The pointer position on the screen, in pixels.
            /// </summary>
            public Vector3 mousePosition
            {
                get
                {
                    return Input.mousePosition;
                }
            }
        }
    }
}
