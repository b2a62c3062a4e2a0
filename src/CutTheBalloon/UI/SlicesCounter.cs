/*
 * Shows how many cuts the player has left in the current stage. A static counter is incremented on
 * each Cut game event; every change recomputes the stage's allowed cut count minus cuts used,
 * writes it as ×N, and darkens icon and text once it goes negative. After each scene load carrying
 * a StageArgument, the label is reset to the full allowance and the counter to zero.
 */
using System;
using CutTheBalloon.Event;
using CutTheBalloon.Scene.Argument;
using PrimeFramework.DI;
using PrimeFramework.Procedure.Scene;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace CutTheBalloon.UI
{
    public class SlicesCounter : MonoBehaviour
    {
        [SerializeField] private Image _imgIcon;
        [SerializeField] private TMP_Text _txtKnifeCount;

        /// <summary>
        /// Static, so the count carries across instances and scenes until the next stage load
        /// resets it; other code reads it through CutCountProperty.
        /// </summary>
        static readonly IntReactiveProperty _cutCountProperty = new IntReactiveProperty();
        /// <summary>
        /// Each access wraps the counter in a new read-only property.
        /// </summary>
        public static ReadOnlyReactiveProperty<int> CutCountProperty => _cutCountProperty.ToReadOnlyReactiveProperty();

        private void Start()
        {
            GameEvent.Cut.ReceiveAsObservable.Where(a => a.Key == GameEvent.EventEnum.Cut)
                .Subscribe(_ => { _cutCountProperty.Value++; }).AddTo(this);

            _cutCountProperty.Subscribe(count =>
            {
                var argument = this.GetManager<SceneFlow>().NavigationService.LatestArgument as StageArgument;
                // Outside a stage there is no allowance to compare against, so the display is left
                // as it is.
                if (argument == null)
                {
                    return;
                }

                // Example: CutCount 5 with 7 cuts gives 5 - 7 = -2.
                var cutCount = argument.Stage.CutCount - count;
                _txtKnifeCount.text = $"×{cutCount}";

                if (cutCount < 0)
                {
                    // Brightness drops by 0.333 per extra cut: -1 gives 0.667, -2 gives 0.334, -3
                    // about 0.001, and below that it is negative; alpha stays 1.
                    var brightness = (10f + (cutCount * 3.33f)) / 10f;
                    _imgIcon.color = new Color(1f * brightness, 1f * brightness, 1f * brightness);
                    _txtKnifeCount.color = new Color(1f * brightness, 1f * brightness, 1f * brightness);
                }
                else
                {
                    _imgIcon.color = Color.white;
                    _txtKnifeCount.color = Color.white;
                }
            }).AddTo(this);

            this.GetManager<SceneFlow>().NavigationService.SceneLoadingSequence.DoAfter.AsObservable.Subscribe(argument =>
            {
                if (argument.Argument is StageArgument stage)
                {
                    _txtKnifeCount.text = $"×{stage.Stage.CutCount}";
                    // Forcing the notification re-runs the label and colour update even when the
                    // counter is already 0.
                    _cutCountProperty.SetValueAndForceNotify(0);
                }
            }).AddTo(this);
        }
    }
}
