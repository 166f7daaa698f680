using System;
using System.Collections;
using System.Collections.Generic;

namespace EduUtils
{
    namespace Common
    {
        /// <summary>
        /// An array of T held in a serializable class, so arrays of arrays can be inspector
        /// data. Enumerating it gives the elements in order.
        /// </summary>
        [Serializable]
        public class MultiDimensionalArray<T> : IEnumerable<T>
        {
            /// <summary>
            /// The elements.
            /// </summary>
            public T[] elements;

            /// <summary>
            /// An array of size default elements.
            /// </summary>
            public MultiDimensionalArray(int size)
            {
                elements = new T[size];
            }

            /// <summary>
            /// The number of elements.
            /// </summary>
            public int Length
            {
                get
                {
                    return elements.Length;
                }
            }

            /// <summary>
            /// The element at index.
            /// </summary>
            public T this[int index]
            {
                get
                {
                    return elements[index];
                }
                set
                {
                    elements[index] = value;
                }
            }

            /// <summary>
            /// The elements in order.
            /// </summary>
            public IEnumerator<T> GetEnumerator()
            {
                return ((IEnumerable<T>)elements).GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return elements.GetEnumerator();
            }
        }
    }
}
