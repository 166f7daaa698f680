using UnityEngine;

namespace EduUtils
{
    namespace Interface
    {
        /// <summary>
        /// Base of the buttons of the chapter interface.
        /// </summary>
        public class InterfaceButton : MonoBehaviour
        {
            /// <summary>
            /// Cursor shown while the pointer is over the button.
            /// </summary>
            public Texture2D handCursor;
        }
    }
}
