using UnityEngine;

namespace PrimeFramework.Utilities.Cameras
{
    /// <summary>
    /// A world rectangle an orthographic camera's view is kept inside; the view's width is its
    /// height times aspectWidth / aspectHeight.
    /// </summary>
    public class Area
    {
        private readonly float _top, _bottom, _left, _right, _aspect;

        public Area(float top, float bottom, float left, float right, float aspectWidth, float aspectHeight)
        {
            _top = top;
            _bottom = bottom;
            _left = left;
            _right = right;
            _aspect = aspectWidth / aspectHeight;
        }

        /// <summary>
        /// Moves the camera so a view of the given orthographic size stays in the area; on an axis
        /// where the view is larger than the area it is centred.
        /// </summary>
        public void ModifyCameraInRange(Transform camera, float orthographicSize)
        {
            var p = camera.position;
            camera.position = new Vector3(
                Clamp(p.x, _left + orthographicSize * _aspect, _right - orthographicSize * _aspect),
                Clamp(p.y, _bottom + orthographicSize, _top - orthographicSize), p.z);
        }

        private static float Clamp(float value, float min, float max) =>
            min > max ? (min + max) / 2f : Mathf.Clamp(value, min, max);
    }
}
