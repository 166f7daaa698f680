using System.Collections.Generic;

namespace EduUtils
{
    namespace Common
    {
        /// <summary>
        /// Helpers for arrays and lists.
        /// </summary>
        public static class ArrayUtils
        {
            /// <summary>
            /// Shuffles the array in place.
            /// </summary>
            public static void randomize<T>(ref T[] array)
            {
                for (int i = array.Length - 1; i > 0; i--)
                {
                    int j = UnityEngine.Random.Range(0, i + 1);
                    T swap = array[i];
                    array[i] = array[j];
                    array[j] = swap;
                }
            }

            /// <summary>
            /// Shuffles the list in place.
            /// </summary>
            public static void randomizeList<T>(ref List<T> list)
            {
                for (int i = list.Count - 1; i > 0; i--)
                {
                    int j = UnityEngine.Random.Range(0, i + 1);
                    T swap = list[i];
                    list[i] = list[j];
                    list[j] = swap;
                }
            }
        }
    }
}
