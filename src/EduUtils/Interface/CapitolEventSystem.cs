using UnityEngine;

namespace EduUtils
{
    namespace Interface
    {
        namespace CapitolInterface
        {
            /// <summary>
            /// Shared channel of the chapter's run and pause requests.
            /// </summary>
            public class CapitolEventSystem
            {
                public delegate void CapitolDelegate(CapitolEventSystem dispatcher, GameObject target);

                /// <summary>
                /// Raised by dispatchRunEvent.
                /// </summary>
                public event CapitolDelegate Run;

                /// <summary>
                /// Raised by dispatchPauseEvent.
                /// </summary>
                public event CapitolDelegate Pause;

                private static CapitolEventSystem instance;

                /// <summary>
                /// The shared instance.
                /// </summary>
                public static CapitolEventSystem getInstance()
                {
                    if (instance == null)
                    {
                        instance = new CapitolEventSystem();
                    }
                    return instance;
                }

                /// <summary>
                /// Asks the active item to run: raises Run with target.
                /// </summary>
                public void dispatchRunEvent(GameObject target)
                {
                    raise(Run, target);
                }

                /// <summary>
                /// Asks the active item to pause: raises Pause with target.
                /// </summary>
                public void dispatchPauseEvent(GameObject target)
                {
                    raise(Pause, target);
                }

                void raise(CapitolDelegate handlers, GameObject target)
                {
                    if (handlers != null)
                    {
                        handlers(this, target);
                    }
                }
            }
        }
    }
}
