using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Plays the engine's part: registers what the engine's assets would hold (prefabs and scene
    /// builders), starts the game and steps frames.
    /// </summary>
    public static class Host
    {
        public const float FrameTime = 1f / 60f;
        private static bool _registered;

        /// <summary>
        /// Registers every prefab and scene builder once (each static Register* method of
        /// <see cref="Prefabs"/> and <see cref="SceneBuilders"/>).
        /// </summary>
        public static void Register()
        {
            if (_registered) return;
            _registered = true;
            foreach (var type in new[] { typeof(Prefabs), typeof(SceneBuilders) })
            {
                foreach (var method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                             .Where(m => m.Name.StartsWith("Register") && m.GetParameters().Length == 0))
                {
                    method.Invoke(null, null);
                }
            }
        }

        /// <summary>
        /// A fresh engine with the saved data in dataDir and everything registered.
        /// </summary>
        public static void Reset(string dataDir)
        {
            EngineLoop.Reset();
            Application.persistentDataPath = dataDir;
            Register();
        }

        /// <summary>
        /// Starts the game as the engine does at launch: an empty first scene, then the game's
        /// [RuntimeInitializeOnLoadMethod] start, then frames until the first screen is up.
        /// </summary>
        public static void Start(string dataDir)
        {
            Reset(dataDir);
            EngineLoop.RunInitializers(typeof(PrimeFramework.DI.Container).Assembly);
            Wait(2f);
        }

        /// <summary>
        /// Steps frames for the given seconds of game time.
        /// </summary>
        public static void Wait(float seconds)
        {
            var frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime));
            for (var i = 0; i < frames; i++) EngineLoop.Step(FrameTime);
        }
    }

    /// <summary>
    /// The prefabs the code loads, one Register* method per group, in files beside this one.
    /// </summary>
    internal static partial class Prefabs
    {
    }

    /// <summary>
    /// The builders of the scenes the code loads, one Register* method per group.
    /// </summary>
    internal static partial class SceneBuilders
    {
    }
}
