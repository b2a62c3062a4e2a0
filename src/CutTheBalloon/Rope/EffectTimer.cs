/*
 * Shows or hides a trail by setting its time. Start remembers the original time, so Render true
 * restores it and false sets it to 0.
 */
using UnityEngine;

namespace CutTheBalloon.Rope
{
    public class EffectTimer : MonoBehaviour
    {
        [SerializeField] private TrailRenderer _trailRend;
        private float _trailRendTime;

        void Start()
        {
            _trailRendTime = _trailRend.time;
        }

        public bool Render
        {
            set { _trailRend.time = value ? _trailRendTime : 0; }
        }
    }
}
