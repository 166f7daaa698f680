using UnityEngine;

namespace EduUtils
{
    namespace Visual
    {
        /// <summary>
        /// Shows exactly one of its child objects at a time: the current child is active and the
        /// other children are hidden. Works before its own Awake (and on prefabs) because the
        /// children are read from the transform when they are needed.
        /// </summary>
        public class ObjectSequence : MonoBehaviour
        {
            /// <summary>
            /// Signature of <see cref="CurrentChildChanged"/>: the sequence itself and the new index.
            /// </summary>
            public delegate void CurrentChildChangedDelegate(ObjectSequence sequence, uint index);

            /// <summary>
            /// Raised by <see cref="setCurrentChildIndex"/> and the <see cref="CurrentChildIndex"/>
            /// setter, with this sequence and the index that was set.
            /// </summary>
            public event CurrentChildChangedDelegate CurrentChildChanged;

            //Index of the shown child; serialized so a clone shows the same child as its original.
            [SerializeField]
            private uint currentChildIndex;

            //Last child list read from the transform; rebuilt when the children change.
            private GameObject[] cachedChildren;

            /// <summary>
            /// The child objects of this sequence, in order.
            /// </summary>
            public GameObject[] children
            {
                get
                {
                    int count = transform.childCount;
                    bool stale = cachedChildren == null || cachedChildren.Length != count;
                    for (int i = 0; !stale && i < count; i++)
                    {
                        stale = cachedChildren[i] != transform.GetChild(i).gameObject;
                    }
                    if (stale)
                    {
                        cachedChildren = new GameObject[count];
                        for (int i = 0; i < count; i++)
                        {
                            cachedChildren[i] = transform.GetChild(i).gameObject;
                        }
                    }
                    return cachedChildren;
                }
            }

            /// <summary>
            /// The child that is shown, or null when the index is past the last child.
            /// </summary>
            public GameObject CurrentChild
            {
                get
                {
                    GameObject[] all = children;
                    return currentChildIndex < all.Length ? all[currentChildIndex] : null;
                }
            }

            /// <summary>
            /// Index of the shown child. Setting it switches the child like
            /// <see cref="setCurrentChildIndex"/>.
            /// </summary>
            public uint CurrentChildIndex
            {
                get
                {
                    return currentChildIndex;
                }
                set
                {
                    setCurrentChildIndex((int)value);
                }
            }

            void Awake()
            {
                showChild();
            }

            /// <summary>
            /// Shows the child at index and hides the others, then raises
            /// <see cref="CurrentChildChanged"/>.
            /// </summary>
            public void setCurrentChildIndex(int index)
            {
                currentChildIndex = (uint)index;
                showChild();
                if (CurrentChildChanged != null)
                {
                    CurrentChildChanged(this, currentChildIndex);
                }
            }

            /// <summary>
            /// Shows a randomly chosen child.
            /// </summary>
            public void setRandomCurrentChildIndex()
            {
                setCurrentChildIndex(UnityEngine.Random.Range(0, children.Length));
            }

            //Activates the current child only.
            private void showChild()
            {
                GameObject[] all = children;
                for (int i = 0; i < all.Length; i++)
                {
                    bool show = i == currentChildIndex;
                    if (all[i].activeSelf != show)
                    {
                        all[i].SetActive(show);
                    }
                }
            }
        }
    }
}
