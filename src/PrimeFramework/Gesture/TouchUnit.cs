using System;
using UniRx;
using UnityEngine;

namespace PrimeFramework.Gesture
{
    /// <summary>
    /// The states of one press, each sent with the pointer's world point.
    /// </summary>
    public class PressEventSystem
    {
        public enum PressStateEnum
        {
            Down,
            StayPress,
            Up,
        }

        private readonly Subject<(PressStateEnum, Vector3)> _onPress = new Subject<(PressStateEnum, Vector3)>();

        public IObservable<(PressStateEnum, Vector3)> OnPressEvent => _onPress;

        public void Publish(PressStateEnum state, Vector3 position) => _onPress.OnNext((state, position));
    }

    /// <summary>
    /// A pressable area: a press of the main pointer that starts on this object's collider (anywhere when
    /// it has none) sends Down, StayPress every frame it is held, and Up on release or when disabled.
    /// </summary>
    public class TouchUnit : MonoBehaviour
    {
        private bool _pressed;

        public PressEventSystem PressEventSystem { get; } = new PressEventSystem();

        private void Update()
        {
            var camera = Camera.main;
            if (!camera) return;
            Vector3 point = camera.ScreenToWorldPoint(Input.mousePosition);
            if (!_pressed)
            {
                if (!Input.GetMouseButtonDown(0)) return;
                var area = GetComponent<Collider2D>();
                if (area && !area.OverlapPoint(point)) return;
                _pressed = true;
                PressEventSystem.Publish(PressEventSystem.PressStateEnum.Down, point);
            }
            else if (Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0))
            {
                PressEventSystem.Publish(PressEventSystem.PressStateEnum.StayPress, point);
            }
            else
            {
                _pressed = false;
                PressEventSystem.Publish(PressEventSystem.PressStateEnum.Up, point);
            }
        }

        private void OnDisable()
        {
            if (!_pressed) return;
            _pressed = false;
            PressEventSystem.Publish(PressEventSystem.PressStateEnum.Up, transform.position);
        }
    }
}
