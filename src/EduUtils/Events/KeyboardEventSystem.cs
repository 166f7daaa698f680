using System.Collections.Generic;
using UnityEngine;

namespace EduUtils
{
    namespace Events
    {
        /// <summary>
        /// Kinds of keyboard events.
        /// </summary>
        public enum KeyboardEventType
        {
            /// <summary>
            /// The frame the key went down.
            /// </summary>
            DOWN,
            /// <summary>
            /// Every frame the key is held, the frame it went down included.
            /// </summary>
            PRESSED,
            /// <summary>
            /// The frame the key was released.
            /// </summary>
            UP
        }

        /// <summary>
        /// Reports the added keys, and the source keys of maps as their targets.
        /// </summary>
        public class KeyboardEventSystem : MonoBehaviour
        {
            public delegate void KeyboardDelegate(KeyboardEventType type, KeyCode key);

            /// <summary>
            /// Raised for each event of a watched key, with the key it is reported as.
            /// </summary>
            public event KeyboardDelegate KeyBoardEvent;

            List<KeyCode> keys = new List<KeyCode>();
            Dictionary<KeyCode, KeyCode> maps = new Dictionary<KeyCode, KeyCode>();

            /// <summary>
            /// Watches the given keys.
            /// </summary>
            public void addKey(params KeyCode[] keys)
            {
                foreach (KeyCode key in keys)
                {
                    if (!this.keys.Contains(key))
                    {
                        this.keys.Add(key);
                    }
                }
            }

            /// <summary>
            /// Watches from and reports it as to.
            /// </summary>
            public void addMap(KeyCode from, KeyCode to)
            {
                maps[from] = to;
            }

            void Update()
            {
                foreach (KeyCode key in keys.ToArray())
                {
                    check(key, key);
                }
                foreach (KeyValuePair<KeyCode, KeyCode> map in new List<KeyValuePair<KeyCode, KeyCode>>(maps))
                {
                    check(map.Key, map.Value);
                }
            }

            void check(KeyCode key, KeyCode reportedAs)
            {
                if (Input.GetKeyDown(key))
                {
                    raise(KeyboardEventType.DOWN, reportedAs);
                }
                if (Input.GetKey(key))
                {
                    raise(KeyboardEventType.PRESSED, reportedAs);
                }
                if (Input.GetKeyUp(key))
                {
                    raise(KeyboardEventType.UP, reportedAs);
                }
            }

            void raise(KeyboardEventType type, KeyCode key)
            {
                if (KeyBoardEvent != null)
                {
                    KeyBoardEvent(type, key);
                }
            }
        }
    }
}
