using UnityEngine;

namespace PrimeFramework.Gesture.Virtual.Queue
{
    /// <summary>
    /// Press and release points (world space) a slicer takes in order instead of the pointer's.
    /// </summary>
    public class PressPositionQueue : IPressPositionQueue
    {
        public System.Collections.Generic.Queue<Vector3> DownPosition { get; } = new System.Collections.Generic.Queue<Vector3>();
        public System.Collections.Generic.Queue<Vector3> UpPosition { get; } = new System.Collections.Generic.Queue<Vector3>();
    }
}
