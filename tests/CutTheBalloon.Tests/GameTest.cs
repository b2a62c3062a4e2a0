using System;
using System.IO;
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
            Host.Reset(DataDir);
        }

        /// <summary>
        /// A new run of the game over the same saved data.
        /// </summary>
        protected void NewRun()
        {
            Host.Reset(DataDir);
        }

        public void Dispose()
        {
            Directory.Delete(DataDir, true);
        }
    }
}
