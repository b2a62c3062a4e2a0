#if DEVELOPMENT_BUILD || UNITY_EDITOR
using UniRx;
using System;
using System.Globalization;
using PrimeFramework.DI;
using PrimeFramework.Hook;
using PrimeFramework.Semantic;
using PrimeFramework.Utilities;
using PrimeFramework.Procedure.Scene;
using CutTheBalloon.Database;

namespace PrimeFramework.Debugger
{
    public class DebugConsoleDefaultItem : Hooker
    {
        public override void Hook(object present, object baseManager)
        {
            var consoleAction = ((DebugConsole)baseManager).ConsoleAction;

            SceneHook(consoleAction);
        }

        void SceneHook(DebugConsoleAction consoleAction)
        {
            var sceneFlow = this.GetManager<SceneFlow>();

            var orbAdd = new DebugConsoleAction.ButtonEvent("AddOrb", "オーブ+50", () =>
            {
                Database<UserDatabase>.Instance.UserRecord
                    .OrbUpdateAsObservable(50).Subscribe();
            });
            orbAdd.AddTo(this);
            consoleAction.AddButton.Publish(orbAdd);

            var orbReset = new DebugConsoleAction.ButtonEvent("ResetOrb", "オーブ リセット", () =>
            {
                var currentOrb = Database<UserDatabase>.Instance.UserRecord.UserData.Orb;
                var offsetOrb = currentOrb * -1;
                Database<UserDatabase>.Instance.UserRecord
                    .OrbUpdateAsObservable(offsetOrb).Subscribe();
            });
            orbReset.AddTo(this);
            consoleAction.AddButton.Publish(orbReset);

            var fpsText = new DebugConsoleAction.TextEvent("fps");
            var fps = new Fps();
            fps.Counter(5).Subscribe((v) =>
            {
                fpsText.Text.Value = v.ToString(CultureInfo.InvariantCulture);
            }).AddTo(this);
            fpsText.AddTo(this);
            consoleAction.AddText.Publish(fpsText);

            foreach (SceneInfo.SceneEnum sceneName in Enum.GetValues(typeof(SceneInfo.SceneEnum)))
            {
                var sceneEvent = new DebugConsoleAction.ButtonEvent(
                    $"scene_{sceneName}", $"scene {sceneName}", () => 
                {
                    sceneFlow.NavigationService.Navigator.MoveNavigate
                        .NavigateAsyncAsObservable(SceneInfo.SceneName(sceneName))
                        .Subscribe()
                        .AddTo(this);
                });
                sceneEvent.AddTo(this);
                consoleAction.AddButton.Publish(sceneEvent);
            }

            foreach (string sceneName in SceneInfo.StageNames)
            {
                var sceneEvent = new DebugConsoleAction.ButtonEvent(
                    $"stage_{sceneName}", $"stage {sceneName}", () => 
                {
                    sceneFlow.NavigationService.Navigator.MoveNavigate
                        .NavigateAsyncAsObservable(sceneName)
                        .Subscribe()
                        .AddTo(this);
                });
                sceneEvent.AddTo(this);
                consoleAction.AddButton.Publish(sceneEvent);
            }
        }
    }
}
#endif
