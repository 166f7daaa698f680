using UnityEngine;

namespace EduUtils
{
    namespace Interface
    {
        namespace CapitolInterface
        {
            /// <summary>
            /// Kinds of elements a chapter shows.
            /// </summary>
            public enum CapElementType
            {
                GAME,
                MOVIE,
                TASK
            }

            /// <summary>
            /// One element of a chapter.
            /// </summary>
            public class Element
            {
                public CapElementType type;
            }

            /// <summary>
            /// Shows the state of a chapter element.
            /// </summary>
            public class Indicator : MonoBehaviour
            {
                /// <summary>
                /// Shows interfaceElement.
                /// </summary>
                public virtual void UpdateIndicator(Element interfaceElement)
                {
                }
            }
        }
    }
}
