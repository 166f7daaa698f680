using UnityEngine;

/// <summary>
/// Keeps this object on the pointer position in the world plane.
/// </summary>
public class Dog : MonoBehaviour
{
    private Vector3 mousePos;
    // Update is called once per frame
    void Update()
    {
        mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        mousePos.z = 0f;
        transform.position = mousePos;
    }
}
