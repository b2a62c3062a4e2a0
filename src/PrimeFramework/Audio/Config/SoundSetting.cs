/*
 * Holds the music, effects and vibration switches and keeps them in PlayerPrefs, under SaveKey
 * plus a suffix for each. They are read once, when the manager's bindings are installed, and
 * default to 1 (on) when a key is absent. They are written only when Save is called, so changes
 * made without Save are not stored.
 */
using PrimeFramework.DI;
using UniRx;
using UnityEngine;

namespace PrimeFramework.Audio.Config
{
    /// <summary>
    /// Whether music, effects and vibration are on; loaded when bound, saved by Save.
    /// </summary>
    public class SoundSetting : BaseManager
    {
        private const string SaveKey = "SoundSetting";

        public Channel Bgm { get; } = new Channel();
        public Channel Se { get; } = new Channel();
        public bool IsVibrationEnable { get; set; } = true;

        protected override void InstallBindings(ModuleInject inject)
        {
            base.InstallBindings(inject);
            // Any stored value other than 1 reads as off.
            Bgm.Enable.Value = PlayerPrefs.GetInt(SaveKey + ".Bgm", 1) == 1;
            Se.Enable.Value = PlayerPrefs.GetInt(SaveKey + ".Se", 1) == 1;
            IsVibrationEnable = PlayerPrefs.GetInt(SaveKey + ".Vibration", 1) == 1;
        }

        public void Save()
        {
            PlayerPrefs.SetInt(SaveKey + ".Bgm", Bgm.Enable.Value ? 1 : 0);
            PlayerPrefs.SetInt(SaveKey + ".Se", Se.Enable.Value ? 1 : 0);
            PlayerPrefs.SetInt(SaveKey + ".Vibration", IsVibrationEnable ? 1 : 0);
            // PlayerPrefs.Save writes to disk now instead of waiting for the app to quit.
            PlayerPrefs.Save();
        }

        public class Channel
        {
            /// <summary>
            /// Reactive, so listeners see the switch flip as it happens; it is true until the
            /// stored value is loaded.
            /// </summary>
            public BoolReactiveProperty Enable { get; } = new BoolReactiveProperty(true);
        }
    }
}
