/*
 * Destroys this object's parent, and with it this object and its siblings.
 */
using UnityEngine;

public class DemoSceneDestroyer : MonoBehaviour {
    public void DestroyScene() => Destroy(transform.parent.gameObject);
}
