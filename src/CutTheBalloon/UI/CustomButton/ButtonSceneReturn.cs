/*
 * On click, plays the OK sound and navigates back to the navigation service's previous scene with
 * its latest argument.
 */
#region

using CutTheBalloon.Audio;
using PrimeFramework.Audio;
using PrimeFramework.DI;
using PrimeFramework.Procedure.Scene;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

#endregion

// ReSharper disable once CheckNamespace
namespace CutTheBalloon.UI.CustomButton
{
    [RequireComponent(typeof(Button))]
    public class ButtonSceneReturn : MonoBehaviour
    {
        [SerializeField] private Button _btnContents;

        /// //////////////////////////////////////////////////
        /// unity event method
        /// //////////////////////////////////////////////////
        private void Start()
        {
            _btnContents = _btnContents ? _btnContents : GetComponent<Button>();
            _btnContents.OnClickAsObservable()
                .Do(_ => this.GetManager<Sound>().SePlayer.Play(SourceType.Se.OK))
                .SelectMany(_ =>
                {
                    // The scene and argument are read inside SelectMany, so each click uses the
                    // values current at that moment.
                    var oldSceneName = this.GetManager<SceneFlow>().NavigationService.OldScene;
                    var latestArgument = this.GetManager<SceneFlow>().NavigationService.LatestArgument;
                    return this.GetManager<SceneFlow>().NavigationService.Navigator.MoveNavigate
                        .NavigateAsyncAsObservable(oldSceneName, latestArgument);
                })
                .Subscribe();
        }
    }
}
