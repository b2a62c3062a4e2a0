/*
 * Restart button. Each click plays the OK sound first, then takes one of two paths. When the
 * active scene is a stage, it publishes the restart event, which RestartBehaviour turns into
 * GameSequence.Restart without reloading. Otherwise it navigates in Single mode to the stage
 * carried by the latest StageArgument, or to the active scene when there is no such argument.
 */
using System.Linq;
using CutTheBalloon.Audio;
using CutTheBalloon.Event;
using CutTheBalloon.Scene.Argument;
using CutTheBalloon.Stage;
using CutTheBalloon.UI.Screen;
using PrimeFramework.Audio;
using PrimeFramework.DI;
using PrimeFramework.Event;
using PrimeFramework.Procedure.Scene;
using PrimeFramework.URP.HUD;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace CutTheBalloon.Stage
{
    public class Restart : MonoBehaviour
    {
        [SerializeField] Button _button;

        void Start()
        {
            _button.OnClickAsObservable()
                .Do(_ => this.GetManager<Sound>().SePlayer.Play(SourceType.Se.OK))
                .Subscribe(_ =>
                {
                    var sceneFlow = this.GetManager<SceneFlow>();

                    // Matched by the active scene's path, the same form the stage list uses in
                    // GameSequence.
                    if (SceneInfo.StageNames.Contains(SceneManager.GetActiveScene().path))
                    {
                        GameEvent.RestartEvent.Publish(Unit.Default, true);
                    }
                    else
                    {
                        var argument = sceneFlow.NavigationService.LatestArgument as StageArgument;
                        // "as" yields null when the latest argument is not a StageArgument. The
                        // active scene's path is then reloaded with a null argument.
                        var scenePath = argument != null ? argument.Stage.StagePath : SceneManager.GetActiveScene().path;
                        sceneFlow.NavigationService.Navigator.MoveNavigate.NavigateAsyncAsObservable(scenePath, argument, LoadSceneMode.Single)
                            .Subscribe();
                    }
                }).AddTo(this);
        }
    }
}
