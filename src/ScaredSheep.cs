/*
 * Moves the object away from the pointer while the pointer is within range and isScared is set,
 * keeping a step only if it stays inside the bounds of the object named "levelCollider". It then
 * runs the animator only when the object moved at least movementTolerance since the previous
 * frame, and rotates the object according to its latest movement.
 */
using EduUtils.Common;
using UnityEngine;

public class ScaredSheep : MonoBehaviour
{
    public float speed;
    public bool isScared = true;
    public float range = 3f;
    public Animator animator;
    public float movementTolerance = 0.01f;
    private bool oldPositionNotSet = true;
    private Vector3 oldPosition;

    // Update is called once per frame
    void Update()
    {
        Vector3 pointerPosition = EDUCam.Instance.mousePosition; 
        pointerPosition = EDUCam.Instance.attachedCamera.ScreenToWorldPoint(pointerPosition);
        pointerPosition.z = 0f;
        Vector3 position = transform.position;

        if (Vector3.Distance(pointerPosition, position) <= range && isScared)
        {
            Vector3 diff = position - pointerPosition;
            diff.Normalize();
            // Steps speed units per second directly away from the pointer.
            position += diff * (speed * Time.deltaTime);

            var levelCollider = GameObject.Find("levelCollider").GetComponent<BoxCollider2D>();
            if (levelCollider.bounds.Contains(position))
            {
                transform.position = position;
            }
        }

        if (oldPositionNotSet)
        {
            oldPosition = transform.position;
            oldPositionNotSet = false;
        }

        if(Vector3.Distance(transform.position, oldPosition) < movementTolerance)
        {
            animator.enabled = false;
        }
        else
        {
            animator.enabled = true;
        }

        // The angle is taken from oldPosition minus the current position, so the object's x axis
        // points back along its motion; moving right gives 180 degrees.
        if (oldPosition != transform.position)
        {
            Vector3 diff = oldPosition - transform.position;
            float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;

            transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            oldPosition = transform.position;
        }
    }
}
