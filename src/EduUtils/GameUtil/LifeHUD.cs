using UnityEngine;

namespace EduUtils
{
    namespace GameUtil
    {
        /// <summary>
        /// Shows the lives left: each child icon that is shown is one life.
        /// </summary>
        public class LifeHUD : MonoBehaviour
        {
            /// <summary>
            /// Hides the last shown icon and returns how many are still shown. With no life left
            /// it hides nothing and returns 0.
            /// </summary>
            public int decreaseLifes()
            {
                int shown = 0;
                GameObject lastShown = null;
                for (int i = 0; i < transform.childCount; i++)
                {
                    GameObject icon = transform.GetChild(i).gameObject;
                    if (icon.activeSelf)
                    {
                        shown++;
                        lastShown = icon;
                    }
                }
                if (lastShown != null)
                {
                    lastShown.SetActive(false);
                    shown--;
                }
                return shown;
            }
        }
    }
}
