/*
 * Destroys its own game object as soon as it wakes.
 */
using UnityEngine;

namespace CutTheBalloon.Stage
{
    public class EditorCamera : MonoBehaviour
    {
        void Awake()
        {
            Destroy(gameObject);
        }
    }
}
