/*
 * Binds a switch toggle to one sound setting chosen in the inspector: background music, sound
 * effects or vibration. At Start the toggle is set from the stored value, and each later change
 * writes the setting, saves it and plays an on or off sound. Switching music also starts or stops
 * the main track right away, and a vibration toggle hides its own object where Taptic is
 * unsupported.
 */
using System;
using CutTheBalloon.Audio;
using PrimeFramework.Audio;
using PrimeFramework.Audio.Config;
using PrimeFramework.DI;
using TapticPlugin;
using UniRx;
using UnityEngine;

namespace CutTheBalloon.UI
{
    public class SettingSwitchToggle : MonoBehaviour
    {
        [SerializeField] private SwitchToggle _switchToggle;
        [SerializeField] private Type _toggleType;

        public enum Type
        {
            BGM = 0,
            SE = 1,
            VIBRATION = 2,
        }

        private void SetSetting(Type type, bool isOn)
        {
            switch (type)
            {
                case Type.BGM:
                    this.GetManager<SoundSetting>().Bgm.Enable.Value = isOn;
                    if (isOn)
                    {
                        this.GetManager<Sound>().BgmPlayer.Play(SourceType.BgmEnum.Main, 0.9f);
                    }
                    else
                    {
                        this.GetManager<Sound>().BgmPlayer.Stop();
                    }

                    break;
                case Type.SE:
                    this.GetManager<SoundSetting>().Se.Enable.Value = isOn;
                    break;
                case Type.VIBRATION:
                    // Reading and writing both re-check device support, so the vibration toggle is
                    // deactivated whenever its setting is touched on an unsupported device.
                    gameObject.SetActive(TapticManager.IsSupport());
                    this.GetManager<SoundSetting>().IsVibrationEnable = isOn;
                    break;
                default:
                    // Reached only if the serialized field holds a value outside the three defined
                    // members.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private bool GetSetting(Type type)
        {
            switch (type)
            {
                case Type.BGM:
                    return this.GetManager<SoundSetting>().Bgm.Enable.Value;
                case Type.SE:
                    return this.GetManager<SoundSetting>().Se.Enable.Value;
                case Type.VIBRATION:
                    gameObject.SetActive(TapticManager.IsSupport());
                    return this.GetManager<SoundSetting>().IsVibrationEnable;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Routes reads and writes through the switches above so Start treats every type alike.
        /// </summary>
        private bool IsToggleOn
        {
            get => GetSetting(_toggleType);
            set => SetSetting(_toggleType, value);
        }

        private void Start()
        {
            var currentSetting = IsToggleOn;
            _switchToggle.IsToggleOn = currentSetting;
            // Skip(1) ignores the first value the stream delivers; only values after it are
            // written, saved and announced with a sound.
            _switchToggle.OnValueChangedAsObservable.Skip(1).Subscribe(isOn =>
            {
                IsToggleOn = isOn;
                // Saved on every change, after the new value has been applied.
                this.GetManager<SoundSetting>().Save();
                this.GetManager<Sound>().SePlayer.Play(isOn ? SourceType.Se.ON : SourceType.Se.OFF);
            });
        }
    }
}
