/*
 * On click, plays the OK sound effect and navigates to the scene chosen in the inspector, passing
 * ArgumentProperty's value as the scene argument.
 */
#region

using CutTheBalloon.Audio;
using CutTheBalloon.Scene.Argument;
using PrimeFramework.Audio;
using PrimeFramework.DI;
using PrimeFramework.Procedure.Scene;
using PrimeFramework.Semantic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

#endregion

// ReSharper disable once CheckNamespace
namespace CutTheBalloon.UI.CustomButton
{
    [RequireComponent(typeof(Button))]
    public class ButtonSceneMove : MonoBehaviour
    {
        [SerializeField] private Button _btnContents;
        [SerializeField] private SceneInfo.SceneEnum _nextSceneEnum;
        /// <summary>
        /// The navigation observable is built once in Start, so the value is read at that moment. A
        /// value set after Start is not passed.
        /// </summary>
        public readonly ReactiveProperty<object> ArgumentProperty = new ReactiveProperty<object>();

        /// //////////////////////////////////////////////////
        /// unity event method
        /// //////////////////////////////////////////////////
        private void Start()
        {
            // Falls back to the Button on the same object, which RequireComponent guarantees
            // exists.
            _btnContents = _btnContents ? _btnContents : GetComponent<Button>();

            // ステージ移動
            _btnContents.OnClickAsObservable()
                .Do(_ => this.GetManager<Sound>().SePlayer.Play(SourceType.Se.OK))
                .SelectMany(
                        this.GetManager<SceneFlow>().NavigationService.Navigator.MoveNavigate.NavigateAsyncAsObservable(
                            SceneInfo.SceneName(_nextSceneEnum), ArgumentProperty.Value))
                .Subscribe();
        }
    }
}
