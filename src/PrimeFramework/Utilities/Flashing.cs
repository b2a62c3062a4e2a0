using UnityEngine;

namespace PrimeFramework.Utilities
{
    /// <summary>
    /// A value that swings from 1 down to 0 and back along a cosine of game time since creation.
    /// </summary>
    public class Flashing
    {
        private readonly float _start = Time.time;

        /// <summary>Radians per second.</summary>
        public float AngularFrequency { get; set; } = 1f;

        public float GetValue() => (Mathf.Cos(AngularFrequency * (Time.time - _start)) + 1f) * 0.5f;
    }
}
