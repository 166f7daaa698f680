/*
 * Each frame while canMove is true, turns the object in 2D toward the mouse cursor's world
 * position.
 */
using DG.Tweening;
using EduUtils.Common;
using UnityEngine;

public class GemCannon : MonoBehaviour
{
    public bool canMove = true;
    
    void Update()
    {
        if (!canMove) return;

        Vector3 mousePos = EDUCam.Instance.attachedCamera.ScreenToWorldPoint(Input.mousePosition);
        mousePos.z = 0;

        transform.LookAt2D(mousePos);
    }
}
