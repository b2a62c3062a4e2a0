/*
 * Each frame, moves this object to the mouse's world position under the main camera, keeping its
 * own z, and does nothing without a main camera.
 */
using UnityEngine;

/// <summary>
/// マウスカーソルに対してObjectを追従させる.
/// </summary>
public class DemoFollowMouse : MonoBehaviour
{
    private void Update()
    {
        if (Camera.main == null) return;
        float z = transform.position.z;
        Vector3 mousePosition = GetMousePosition().ToVector2();
        mousePosition.z = z;
        transform.position = mousePosition;
    }
    
    private Vector2D GetMousePosition() { return new Vector2D(Camera.main.ScreenToWorldPoint(Input.mousePosition)); }
}
