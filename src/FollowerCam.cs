/*
 * Keeps the camera at the offset from target that it had in Start, fixed at z = -10, with y
 * clamped between minY and maxY. The offset is measured once, so changing the starting layout
 * changes it.
 */
using UnityEngine;

public class FollowerCam : MonoBehaviour
{
	private void Start()
	{
		this.xDifference = base.transform.position.x - this.target.position.x;
		this.yDifference = base.transform.position.y - this.target.position.y;
	}

	private void Update()
	{
		Vector3 position = this.target.transform.position;
		position.z = -10f;
		position.x += this.xDifference;
		position.y += this.yDifference;
        if (position.y > maxY)
        {
            position.y = maxY;
        }
        if (position.y < minY)
        {
            position.y = minY;
        }

		base.transform.position = position;
	}

	public float maxY = 11.11f;
	public float minY;

    [ReadOnly]
	public float xDifference;

    [ReadOnly]
	public float yDifference;

	public Transform target;
}
