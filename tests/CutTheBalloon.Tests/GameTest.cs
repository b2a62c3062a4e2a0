using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CutTheBalloon.Database;
using CutTheBalloon.Event;
using CutTheBalloon.Scene.Argument;
using Example;
using PrimeFramework.DI;
using PrimeFramework.Procedure.Scene;
using UniRx;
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

        /// <summary>The stage whose label is number.</summary>
        protected static Database.Stage StageOf(int number) => UserDatabase.Instance.Stage.World.SelectMany(w => w.Stage).First(s => s.Text == number.ToString());

        /// <summary>Opens a stage as its stage-select item does.</summary>
        protected static void Play(int number, float wait = 2f)
        {
            var stage = StageOf(number);
            Container.BindToManager<SceneFlow>().NavigationService.Navigator.MoveNavigate.NavigateAsyncAsObservable(stage.StagePath, new StageArgument(stage, stage.IsFreeHint)).Subscribe();
            Host.Wait(wait);
        }

        public void Dispose()
        {
            Directory.Delete(DataDir, true);
        }
    }
}
