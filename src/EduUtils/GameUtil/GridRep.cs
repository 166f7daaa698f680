using UnityEngine;

namespace EduUtils
{
    namespace GameUtil
    {
        /// <summary>
        /// A grid of cell game objects.
        /// </summary>
        public class GridRep : GridRepGenereic<GameObject, MultiDimensionalGameObjectArray>
        {
        }
    }
}
