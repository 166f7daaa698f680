using System.Collections.Generic;
using UnityEngine;
using EduUtils.Common;

namespace EduUtils
{
    namespace Events
    {
        /// <summary>
        /// Finds the collider under the pointer every frame and raises the mouse events on the
        /// GenericMouseEvent components of its object. Made on first use.
        /// </summary>
        public class MouseEventProccessor : MonoBehaviour
        {
            private static MouseEventProccessor instance;

            /// <summary>
            /// The shared processor; a new one is made when there is none or it was destroyed.
            /// </summary>
            public static MouseEventProccessor Instance
            {
                get
                {
                    if (instance == null)
                    {
                        instance = new GameObject("MouseEventProccessor").AddComponent<MouseEventProccessor>();
                    }
                    return instance;
                }
            }

            /// <summary>
            /// ENTER, EXIT and PRESSED are sent only while this is on.
            /// </summary>
            public bool captureMouseMouveEvents;

            //Object under the pointer in the last frame
            GameObject hovered;
            //Object the button was pressed on, until it is released
            GameObject pressed;

            void Update()
            {
                GameObject hit = objectUnderPointer();

                if (hit != hovered)
                {
                    GameObject left = hovered;
                    hovered = hit;
                    if (captureMouseMouveEvents)
                    {
                        if (left != null)
                        {
                            dispatch(left, MouseEventType.EXIT);
                        }
                        if (hit != null)
                        {
                            dispatch(hit, MouseEventType.ENTER);
                        }
                    }
                }

                if (Input.GetMouseButtonDown(0))
                {
                    pressed = hit;
                    if (hit != null)
                    {
                        dispatch(hit, MouseEventType.DOWN);
                    }
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    GameObject released = pressed;
                    pressed = null;
                    if (released != null)
                    {
                        dispatch(released, MouseEventType.UP);
                        if (released == hit)
                        {
                            dispatch(released, MouseEventType.UP_INSIDE);
                        }
                    }
                }
                else if (Input.GetMouseButton(0) && pressed != null && captureMouseMouveEvents)
                {
                    dispatch(pressed, MouseEventType.PRESSED);
                }
            }

            //The object of the enabled collider under the pointer that is nearest to the camera
            //(smallest z); of equal z the one drawn on top (higher sortingOrder); then the newest.
            GameObject objectUnderPointer()
            {
                Vector3 point = EDUCam.Instance.attachedCamera.ScreenToWorldPoint(EDUCam.Instance.mousePosition);
                Collider2D best = null;
                foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
                {
                    if (!c.enabled)
                    {
                        continue;
                    }
                    Bounds bounds = c.bounds;
                    Vector3 flat = new Vector3(point.x, point.y, bounds.center.z);
                    if (!bounds.Contains(flat))
                    {
                        continue;
                    }
                    if (best == null || c.transform.position.z < best.transform.position.z
                        || (c.transform.position.z == best.transform.position.z && sortingOrder(c) >= sortingOrder(best)))
                    {
                        best = c;
                    }
                }
                return best == null ? null : best.gameObject;
            }

            static int sortingOrder(Collider2D c)
            {
                SpriteRenderer r = c.GetComponent<SpriteRenderer>();
                return r == null ? 0 : r.sortingOrder;
            }

            //Handlers may destroy objects or add components, so the receivers are listed first.
            static void dispatch(GameObject target, MouseEventType type)
            {
                if (target == null)
                {
                    return;
                }
                List<MonoBehaviour> receivers = new List<MonoBehaviour>();
                foreach (MonoBehaviour m in target.GetComponents<MonoBehaviour>())
                {
                    if (m is IMouseEventTarget)
                    {
                        receivers.Add(m);
                    }
                }
                foreach (MonoBehaviour m in receivers)
                {
                    if (m != null)
                    {
                        ((IMouseEventTarget)m).raiseMouseEvent(type);
                    }
                }
            }
        }
    }
}
