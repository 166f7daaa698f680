using UnityEngine;

namespace EduUtils
{
    namespace Events
    {
        /// <summary>
        /// Passes the string events of an animation on to its listeners.
        /// </summary>
        public class TweenCallbackHelper : MonoBehaviour
        {
            public delegate void TweenStringDelegate(string arg);

            /// <summary>
            /// Raised with the string of each animation event.
            /// </summary>
            public event TweenStringDelegate TweenEventString;

            /// <summary>
            /// Called by the animation's events; raises TweenEventString with arg.
            /// </summary>
            public void TweenEvent(string arg)
            {
                if (TweenEventString != null)
                {
                    TweenEventString(arg);
                }
            }
        }
    }
}
