using System;
using UnityEngine;
using EduUtils.Common;

namespace EduUtils
{
    namespace GameUtil
    {
        /// <summary>
        /// A row of game objects; serializable so it can be inspector data.
        /// </summary>
        [Serializable]
        public class MultiDimensionalGameObjectArray : MultiDimensionalArray<GameObject>
        {
            /// <summary>
            /// A row of size empty places.
            /// </summary>
            public MultiDimensionalGameObjectArray(int size)
                : base(size)
            {
            }
        }
    }
}
