/*
 * Moves its object between fixed heights from yPositions, keeping x and z, clamping any requested
 * index into range and ignoring requests while canMove is false.
 */
using UnityEngine;

public class QualefenYChanger : MonoBehaviour
{
    public bool canMove = true;
    public float[] yPositions;

    [SerializeField, ReadOnly]
    private int _currentIndex = 1;
    public int currentIndex
    {
        get { return _currentIndex; }
    }

    public void setCurrentPosition(int index)
    {
        if (!canMove)
            return;

        // Example: with 3 heights, -1 becomes 0 and 5 becomes 2.
        if (index < 0)
            index = 0;
        if (index >= yPositions.Length)
            index = yPositions.Length - 1;

        Vector3 position = transform.position;
        position.y = yPositions[index];
        transform.position = position;
        _currentIndex = index;
    }
}
