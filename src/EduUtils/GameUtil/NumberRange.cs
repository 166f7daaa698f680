using System;

namespace EduUtils
{
    namespace GameUtil
    {
        /// <summary>
        /// A range of whole numbers set in the inspector, both ends included.
        /// </summary>
        [Serializable]
        public class NumberRange
        {
            /// <summary>
            /// The lowest value.
            /// </summary>
            public int min;
            /// <summary>
            /// The highest value.
            /// </summary>
            public int max;
        }
    }
}
