using UnityEngine;

namespace EduUtils
{
    namespace Events
    {
        /// <summary>
        /// Lets MouseEventProccessor raise an event on any GenericMouseEvent of an object without
        /// knowing its T.
        /// </summary>
        internal interface IMouseEventTarget
        {
            void raiseMouseEvent(MouseEventType type);
        }

        /// <summary>
        /// Mouse events of the object this component sits on. The object needs a Collider2D;
        /// MouseEventProccessor finds it under the pointer and raises the events here.
        /// The handler gets the T of this object: the GameObject itself when T is GameObject,
        /// otherwise the T component of the same object.
        /// </summary>
        public class GenericMouseEvent<T> : MonoBehaviour, IMouseEventTarget where T : Object
        {
            public delegate void MouseDelegate(T target, MouseEventType type);

            /// <summary>
            /// Raised for every mouse event on this object.
            /// </summary>
            public event MouseDelegate MouseEvent;

            //The processor must run for the events to come, so it is made as soon as one is used.
            protected void Awake()
            {
                MouseEventProccessor processor = MouseEventProccessor.Instance;
            }

            void IMouseEventTarget.raiseMouseEvent(MouseEventType type)
            {
                if (MouseEvent == null)
                {
                    return;
                }
                T target;
                if (typeof(T) == typeof(GameObject))
                {
                    target = (T)(object)gameObject;
                }
                else
                {
                    target = GetComponent(typeof(T)) as T;
                }
                MouseEvent(target, type);
            }
        }

        /// <summary>
        /// Mouse events that pass the GameObject itself.
        /// </summary>
        public class MouseEventSystem : GenericMouseEvent<GameObject>
        {
        }

        /// <summary>
        /// Mouse events that pass the ObjectSequence of the object.
        /// </summary>
        public class SequenceMouseEvent : GenericMouseEvent<EduUtils.Visual.ObjectSequence>
        {
        }
    }
}
