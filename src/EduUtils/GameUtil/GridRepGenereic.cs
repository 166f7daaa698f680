using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EduUtils.Common;

namespace EduUtils
{
    namespace GameUtil
    {
        /// <summary>
        /// A grid of cells of type T kept as rows (row 0 at the top). Cells are addressed as
        /// grid[row][column] or by a <see cref="GridPoint"/> (x = row, y = column). Enumerating
        /// the grid gives the cells row by row.
        /// </summary>
        public class GridRepGenereic<T, Y> : MonoBehaviour, IEnumerable<T> where Y : MultiDimensionalArray<T>
        {
            /// <summary>
            /// The rows of the grid, from the top; each row holds its cells from the left.
            /// </summary>
            public Y[] grid;

            /// <summary>
            /// The number of rows.
            /// </summary>
            public int rows
            {
                get
                {
                    return grid.Length;
                }
            }

            /// <summary>
            /// The number of columns (the length of the first row).
            /// </summary>
            public int cols
            {
                get
                {
                    return grid.Length > 0 ? grid[0].Length : 0;
                }
            }

            /// <summary>
            /// The number of rows.
            /// </summary>
            public int Length
            {
                get
                {
                    return grid.Length;
                }
            }

            /// <summary>
            /// The row at index row (0 is the top).
            /// </summary>
            public Y this[int row]
            {
                get
                {
                    return grid[row];
                }
            }

            /// <summary>
            /// The points next to p that lie in the grid: above, below, left and right, and with
            /// includeDiagonals the four corners too. p itself is not included.
            /// </summary>
            public GridPoint[] getNeighbors(GridPoint p, bool includeDiagonals = false)
            {
                List<GridPoint> neighbors = new List<GridPoint>();
                for (int dx = -1; dx <= 1; dx++)
                {
                    for (int dy = -1; dy <= 1; dy++)
                    {
                        bool orthogonal = dx == 0 || dy == 0;
                        if ((dx != 0 || dy != 0) && (orthogonal || includeDiagonals) && isInside(p.x + dx, p.y + dy))
                        {
                            neighbors.Add(new GridPoint(p.x + dx, p.y + dy));
                        }
                    }
                }
                return neighbors.ToArray();
            }

            /// <summary>
            /// True when b is directly above, below, left or right of a.
            /// </summary>
            public bool isNeighbor(GridPoint a, GridPoint b)
            {
                return System.Math.Abs(a.x - b.x) + System.Math.Abs(a.y - b.y) == 1;
            }

            /// <summary>
            /// The position of a cell of the grid, or null when it is no cell of the grid.
            /// </summary>
            public GridPoint getPositionOfDirectChild(T cell)
            {
                if (cell == null)
                {
                    return null;
                }
                for (int i = 0; i < grid.Length; i++)
                {
                    for (int j = 0; j < grid[i].Length; j++)
                    {
                        if (EqualityComparer<T>.Default.Equals(grid[i][j], cell))
                        {
                            return new GridPoint(i, j);
                        }
                    }
                }
                return null;
            }

            /// <summary>
            /// A random cell position; any cell can come, repeats included.
            /// </summary>
            public GridPoint getRandomPoint()
            {
                int x = UnityEngine.Random.Range(0, rows);
                return new GridPoint(x, UnityEngine.Random.Range(0, grid[x].Length));
            }

            /// <summary>
            /// True when the cell has a cell on its left.
            /// </summary>
            public bool hasToLeft(T cell)
            {
                return getNext(cell, 0, -1) != null;
            }

            /// <summary>
            /// The cell on the left of cell.
            /// </summary>
            public T getToLeft(T cell)
            {
                return cellAt(getNext(cell, 0, -1));
            }

            /// <summary>
            /// True when the cell has a cell on its right.
            /// </summary>
            public bool hasToRight(T cell)
            {
                return getNext(cell, 0, 1) != null;
            }

            /// <summary>
            /// The cell on the right of cell.
            /// </summary>
            public T getToRight(T cell)
            {
                return cellAt(getNext(cell, 0, 1));
            }

            /// <summary>
            /// True when the cell has a cell above it.
            /// </summary>
            public bool hasAbove(T cell)
            {
                return getNext(cell, -1, 0) != null;
            }

            /// <summary>
            /// The cell above cell.
            /// </summary>
            public T getAbove(T cell)
            {
                return cellAt(getNext(cell, -1, 0));
            }

            /// <summary>
            /// True when the cell has a cell below it.
            /// </summary>
            public bool hasBelow(T cell)
            {
                return getNext(cell, 1, 0) != null;
            }

            /// <summary>
            /// The cell below cell.
            /// </summary>
            public T getBelow(T cell)
            {
                return cellAt(getNext(cell, 1, 0));
            }

            /// <summary>
            /// The cells row by row, from the top left.
            /// </summary>
            public IEnumerator<T> GetEnumerator()
            {
                foreach (Y row in grid)
                {
                    foreach (T cell in row)
                    {
                        yield return cell;
                    }
                }
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            //True when row x has a column y.
            private bool isInside(int x, int y)
            {
                return x >= 0 && x < grid.Length && y >= 0 && y < grid[x].Length;
            }

            //The position next to the cell in the given direction, or null at the border.
            private GridPoint getNext(T cell, int dx, int dy)
            {
                GridPoint p = getPositionOfDirectChild(cell);
                if (p == null || !isInside(p.x + dx, p.y + dy))
                {
                    return null;
                }
                return new GridPoint(p.x + dx, p.y + dy);
            }

            //The cell at p, or the default of T for null.
            private T cellAt(GridPoint p)
            {
                return p == null ? default(T) : grid[p.x][p.y];
            }
        }
    }
}
