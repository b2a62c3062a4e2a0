/*
 * An animated on/off switch that wraps a Toggle and an Animator. Setting IsToggleOn snaps the
 * animation to the new state with the "Normal" trigger. Changes made by the user play the
 * "Pressed" transition.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace CutTheBalloon.UI
{

    public class SwitchToggle : MonoBehaviour
    {
        [SerializeField] private Toggle _toggle = null;
        [SerializeField] private Animator _animator = null;

        public IObservable<bool> OnValueChangedAsObservable => this._toggle.OnValueChangedAsObservable();

        public bool IsToggleOn
        {
            set
            {
                _animator.SetBool("IsOn", value);
                _animator.SetTrigger("Normal");
                this._toggle.isOn = value;
            }
            get => _toggle.isOn;
        }

        private void Start()
        {
            // For one second after Start, value changes are filtered out of the animation handler.
            // Changes made in that window, such as initial values set through IsToggleOn,
            // therefore keep the Normal snap and never play "Pressed".
            var isInitialized = false;

            OnValueChangedAsObservable
                .Where(_ => isInitialized)
                .Subscribe(_isOn =>
                {
                    this._animator.SetBool("IsOn", _isOn);
                    this._animator.SetTrigger("Pressed");
                });

            Observable.Timer(TimeSpan.FromSeconds(1.0f))
                .Subscribe(_ =>
                {
                    isInitialized = true;
                });
        }
    }
}
