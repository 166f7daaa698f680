using UnityEngine;

namespace EduUtils
{
    namespace Visual
    {
        /// <summary>
        /// A pace: a reference distance covered in a reference time. Gives the time of any other
        /// distance at the same pace.
        /// </summary>
        public class TimeCalculator
        {
            private float distance;
            private float time;

            /// <summary>
            /// The pace of covering distance in time seconds.
            /// </summary>
            public TimeCalculator(float distance, float time)
            {
                this.distance = distance;
                this.time = time;
            }

            /// <summary>
            /// The pace of going from one point to another in time seconds.
            /// </summary>
            public TimeCalculator(Vector3 from, Vector3 to, float time)
                : this(Vector3.Distance(from, to), time)
            {
            }

            /// <summary>
            /// The time it takes to go from a to b at this pace.
            /// </summary>
            public float calcTime(Vector3 a, Vector3 b)
            {
                return Vector3.Distance(a, b) * time / distance;
            }
        }
    }
}
