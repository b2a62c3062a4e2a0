/*
 * Picks the stage to resume: the last selected stage, or the first stage of the first world when
 * none is stored. It writes that choice back as the selected stage, then on click plays the OK
 * sound and navigates to the stage's scene with a matching StageArgument. All of this is resolved
 * once in Start.
 */
#region

using CutTheBalloon.Audio;
using CutTheBalloon.Database;
using CutTheBalloon.Scene.Argument;
using PrimeFramework.Audio;
using PrimeFramework.DI;
using PrimeFramework.Procedure.Scene;
using PrimeFramework.Semantic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

#endregion

// ReSharper disable once CheckNamespace
namespace CutTheBalloon.UI.CustomButton
{
    [RequireComponent(typeof(Button))]
    public class ButtonSceneMoveLastStage : MonoBehaviour
    {
        [SerializeField] private Button _btnContents;
        public readonly ReactiveProperty<Object> ArgumentProperty = new ReactiveProperty<Object>();

        /// //////////////////////////////////////////////////
        /// unity event method
        /// //////////////////////////////////////////////////
        private void Start()
        {
            // First() throws if the database holds no world, or the first world holds no stage.
            var stage = UserDatabase.Instance.StageRecord.StageData.LastSelectedStage ?? UserDatabase.Instance.Stage.World.First().Stage.First();
            UserDatabase.Instance.StageRecord.UpdateSelectedStageAsObservable(stage).Subscribe();
            // The argument carries the stage itself and its free-hint flag.
            var stageArgument = new StageArgument(stage, stage.IsFreeHint, 3);
            // The stage's path doubles as the scene name to load.
            var nextSceneName = stage.StagePath;
            _btnContents = _btnContents ? _btnContents : GetComponent<Button>();
            _btnContents.OnClickAsObservable()
                .Do(_ => this.GetManager<Sound>().SePlayer.Play(SourceType.Se.OK))
                .SelectMany(
                        this.GetManager<SceneFlow>().NavigationService.Navigator.MoveNavigate.NavigateAsyncAsObservable(
                            nextSceneName, stageArgument))
                .Subscribe();
        }
    }
}
