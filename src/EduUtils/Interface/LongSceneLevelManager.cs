using UnityEngine;

namespace EduUtils
{
    namespace Interface
    {
        namespace CapitolInterface
        {
            /// <summary>
            /// Runs the items of a long scene one at a time. Subclasses subscribe to the
            /// CapitolEventSystem themselves; this base does not.
            /// </summary>
            public class LongSceneLevelManager : MonoBehaviour
            {
                /// <summary>
                /// The item being played, null between cleanUpAction and the next createAction.
                /// </summary>
                public GameObject LongSceneActiveItem { get; protected set; }

                /// <summary>
                /// True once the learning element has been unlocked.
                /// </summary>
                public bool learningElementUnlocked { get; private set; }

                protected virtual void Start()
                {
                }

                /// <summary>
                /// Makes actionObject the active item.
                /// </summary>
                public virtual void createAction(GameObject actionObject)
                {
                    LongSceneActiveItem = actionObject;
                }

                /// <summary>
                /// Clears the active item.
                /// </summary>
                public virtual void cleanUpAction()
                {
                    LongSceneActiveItem = null;
                }

                /// <summary>
                /// Handler of the capitol Run event.
                /// </summary>
                protected virtual void OnActionEvent(CapitolEventSystem dispatcher, GameObject target)
                {
                }

                /// <summary>
                /// Handler of the capitol Pause event.
                /// </summary>
                protected virtual void OnPauseEvent(CapitolEventSystem dispatcher, GameObject target)
                {
                }

                /// <summary>
                /// Marks the learning element of this scene unlocked.
                /// </summary>
                protected void unlockLearningElement()
                {
                    learningElementUnlocked = true;
                }
            }
        }
    }
}
