using System;
using System.IO;
using System.Reflection;
using CutTheBalloon.Event;
using Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CutTheBalloon.Tests
{
    /// <summary>
    /// Each test starts a fresh engine through the host, with its own saved-data folder.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "ctb-tests", Guid.NewGuid().ToString("N"));

        protected GameTest()
        {
            Directory.CreateDirectory(DataDir);
            NewRun();
        }

        /// <summary>
        /// A new run of the game over the same saved data.
        /// </summary>
        protected void NewRun()
        {
            Host.Reset(DataDir);
            // A launch starts with fresh statics: the game's static event channels must not keep
            // the receivers of earlier tests in this process.
            foreach (var field in typeof(GameEvent).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var channel = field.GetValue(null);
                var subject = channel.GetType().GetField("_subject", BindingFlags.NonPublic | BindingFlags.Instance);
                subject.SetValue(channel, Activator.CreateInstance(subject.FieldType));
            }
        }

        public void Dispose()
        {
            Directory.Delete(DataDir, true);
        }
    }
}
