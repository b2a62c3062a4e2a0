/*
 * Each frame, converts the cursor to world space and spawns a bomb on left click or a bouncer on
 * right click there, parented under this object.
 */
using UnityEngine;

public class Demo6Manager : MonoBehaviour {
    public GameObject bombPrefab;
    public GameObject bouncerPrefab;
    public Transform parent;

    void Update() {
        // Without a main camera the cursor can't be converted, so the frame is skipped.
        if (Camera.main == null)
            return;

        var p = GetMousePosition();

        if (Input.GetMouseButtonDown(0)) {
            var go = Instantiate(bombPrefab);

            go.transform.position = new Vector3((float)p.x, (float)p.y, -4.75f);
            go.transform.parent = transform;
        }

        if (Input.GetMouseButtonDown(1)) {
            var go = Instantiate(bouncerPrefab);

            go.transform.position = new Vector3((float)p.x, (float)p.y, -4.75f);
            go.transform.parent = transform;
        }
    }

    public Vector2D GetMousePosition() => new Vector2D((Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition));
}
