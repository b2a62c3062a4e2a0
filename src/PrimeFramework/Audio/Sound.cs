/*
 * Creates the effect and music players when the manager's bindings are installed. Each gets its
 * own AudioSource on the manager's object and a shared SoundSetting, so SoundSetting must be
 * reachable through GetManager at that point. Effects check their switch when they are due to
 * sound; music checks its switch only when Play is called.
 */
using System;
using PrimeFramework.Audio.Config;
using PrimeFramework.DI;
using UniRx;
using UnityEngine;
using Path = CutTheBalloon.Audio.Path;

namespace PrimeFramework.Audio
{
    /// <summary>
    /// Plays sound effects and the background music as the sound settings allow.
    /// </summary>
    public class Sound : BaseManager
    {
        public SePlayer SePlayer { get; private set; }
        public BgmPlayer BgmPlayer { get; private set; }

        protected override void InstallBindings(ModuleInject inject)
        {
            base.InstallBindings(inject);
            var setting = this.GetManager<SoundSetting>();
            // Each player owns a separate source, so the music's clip, volume and loop settings
            // never apply to effects.
            SePlayer = new SePlayer(gameObject.AddComponent<AudioSource>(), setting);
            BgmPlayer = new BgmPlayer(gameObject.AddComponent<AudioSource>(), setting);
        }
    }

    public class SePlayer
    {
        private readonly AudioSource _source;
        private readonly SoundSetting _setting;

        public SePlayer(AudioSource source, SoundSetting setting)
        {
            _source = source;
            _setting = setting;
        }

        /// <summary>
        /// Plays the effect after delay seconds, unless effects are off then.
        /// </summary>
        public void Play(Enum se, float delay = 0f)
        {
            // The clip is loaded from Resources at Path.SE, a slash and the enum value's name,
            // when Play is called rather than when the sound plays.
            var clip = Resources.Load<AudioClip>($"{Path.SE}/{se}");
            // The switch and the source are checked when the timer fires. Turning effects off
            // during the delay drops the sound, and a destroyed source is skipped.
            Observable.Timer(TimeSpan.FromSeconds(delay))
                .Where(_ => _setting.Se.Enable.Value && _source != null)
                .Subscribe(_ => _source.PlayOneShot(clip));
        }
    }

    public class BgmPlayer
    {
        private readonly AudioSource _source;
        private readonly SoundSetting _setting;

        public BgmPlayer(AudioSource source, SoundSetting setting)
        {
            _source = source;
            _setting = setting;
        }

        /// <summary>
        /// Loops the music at volume, unless music is off.
        /// </summary>
        public void Play(Enum bgm, float volume)
        {
            // With music off, the call returns before touching the source, so music already
            // playing keeps playing.
            if (!_setting.Bgm.Enable.Value) return;
            _source.clip = Resources.Load<AudioClip>($"{Path.BGM}/{bgm}");
            _source.volume = volume;
            _source.loop = true;
            _source.Play();
        }

        public void Stop()
        {
            // Stop ignores the music switch.
            _source.Stop();
        }
    }
}
