namespace EduUtils
{
    namespace Events
    {
        /// <summary>
        /// The six mouse events. The enum grew several spellings over time; names of one event
        /// share its value, so every spelling compares equal to the event that is sent.
        /// </summary>
        public enum MouseEventType
        {
            /// <summary>
            /// Press: the button went down over the object.
            /// </summary>
            DOWN = 0,
            MOUSE_DOWN = DOWN,
            MouseDown = DOWN,
            OnMouseDown = DOWN,

            /// <summary>
            /// Release: the button came up after a press on the object, wherever the pointer is.
            /// </summary>
            UP = 1,
            Up = UP,
            MOUSE_UP = UP,

            /// <summary>
            /// Click: the button came up over the object it was pressed on. Sent after UP.
            /// </summary>
            UP_INSIDE = 2,
            CLICK = UP_INSIDE,
            Click = UP_INSIDE,
            MouseClicked = UP_INSIDE,

            /// <summary>
            /// Every frame the button is held after the frame of a press on the object.
            /// Only while MouseEventProccessor.captureMouseMouveEvents is on.
            /// </summary>
            PRESSED = 3,

            /// <summary>
            /// The pointer came over the object. Only while captureMouseMouveEvents is on.
            /// </summary>
            ENTER = 4,

            /// <summary>
            /// The pointer left the object. Only while captureMouseMouveEvents is on.
            /// </summary>
            EXIT = 5
        }
    }
}
