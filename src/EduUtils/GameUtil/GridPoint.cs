using UnityEngine;

namespace EduUtils
{
    namespace GameUtil
    {
        /// <summary>
        /// A cell position in a grid: x is the row (0 at the top), y the column. Two points with
        /// the same row and column are equal.
        /// </summary>
        public class GridPoint
        {
            /// <summary>
            /// The row.
            /// </summary>
            public int x;
            /// <summary>
            /// The column.
            /// </summary>
            public int y;

            /// <summary>
            /// The point at row x, column y.
            /// </summary>
            public GridPoint(int x, int y)
            {
                this.x = x;
                this.y = y;
            }

            /// <summary>
            /// True for a GridPoint with the same row and column.
            /// </summary>
            public override bool Equals(object obj)
            {
                GridPoint other = obj as GridPoint;
                return !ReferenceEquals(other, null) && other.x == x && other.y == y;
            }

            /// <summary>
            /// A hash of the row and column.
            /// </summary>
            public override int GetHashCode()
            {
                return x * 397 ^ y;
            }

            /// <summary>
            /// True when both are null or both have the same row and column.
            /// </summary>
            public static bool operator ==(GridPoint a, GridPoint b)
            {
                return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
            }

            /// <summary>
            /// The opposite of ==.
            /// </summary>
            public static bool operator !=(GridPoint a, GridPoint b)
            {
                return !(a == b);
            }

            /// <summary>
            /// The point as a Vector2 (x, y).
            /// </summary>
            public static implicit operator Vector2(GridPoint p)
            {
                return new Vector2(p.x, p.y);
            }
        }
    }
}
