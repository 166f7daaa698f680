using UnityEngine;
using EduUtils.Events;

namespace EduUtils
{
    namespace Interface
    {
        /// <summary>
        /// The chapter interface: knows whether the game is owned and shows the buy box.
        /// </summary>
        public class MainInterface : MonoBehaviour
        {
            /// <summary>
            /// True when the game has been bought. Nothing here sets it.
            /// </summary>
            public static bool ownsGame;

            /// <summary>
            /// The box offering the full game, hidden until a locked button is pressed.
            /// </summary>
            public GameObject buyBox;

            /// <summary>
            /// Shows the buy box; the handler of the locked buttons' mouse events.
            /// </summary>
            public void showBuyBox(GameObject target, MouseEventType type)
            {
                buyBox.SetActive(true);
            }
        }
    }
}
