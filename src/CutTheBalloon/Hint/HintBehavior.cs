/*
 * Drives the in-stage hint walkthrough. On each scene initialization it clears old state one frame
 * later, collects every LineHint sorted by HintNumber, hides them and enables hints only for a
 * stage argument with UseHint set. After navigation it gives the Slicer2DController a queue of
 * each hint's start and end points, spawns a finger guide and shows the first hint 0.1 seconds
 * later. Every shared Cut event then hides the current hint and shows the next one with the
 * finger, until the queue is empty.
 */
using System;
using System.Collections.Generic;
using CutTheBalloon.Event;
using PrimeFramework.DI;
using PrimeFramework.Gesture.Virtual;
using PrimeFramework.Gesture.Virtual.Queue;
using PrimeFramework.Procedure.Scene;
using UniRx;
using UnityEngine;

namespace CutTheBalloon.Hint {
    /// <summary>
    /// このクラスは画像、制御データ、表示、非表示、
    /// ヒントは挿入順に使用貸す先にヒントのインスペクタに番号を振る必要がある
    /// </summary>
    public class HintBehavior : MonoBehaviour {
        private const float FirstHintTime = 0.1f;
        private const float FingerNavigateTime = 1.5f;
        private const int FingerSpriteOrder = 2;
        /// <summary>
        /// Hints waiting to be shown, in ascending HintNumber order.
        /// </summary>
        private readonly Queue<IHint> _hints = new Queue<IHint>();

        /// <summary>
        /// Holds the down and up points of each hint in the same order as _hints, and is handed to
        /// the slicer controller once navigation completes.
        /// </summary>
        private readonly PressPositionQueue _pressPositionQueue = new PressPositionQueue();

        private bool _isEnable;
        /// <summary>
        /// The hint currently on screen, hidden when the next one is shown.
        /// </summary>
        private IHint _preHint;
        private FingerNavigate _fingerNavigate;

        private void FetchHint() {
            var hints = new List<IHint>();
            LineHint[] lineHints = FindObjectsOfType<LineHint>();
            hints.AddRange(lineHints);
            _pressPositionQueue.DownPosition.Clear();
            _pressPositionQueue.UpPosition.Clear();
            Debug.Log("hint count " + lineHints.Length);
            // Sorts ascending by HintNumber: hints numbered 2, 1, 3 end up in the order 1, 2, 3.
            // Equal numbers are logged as an error but still kept.
            hints.Sort((hint, other) => {
                if (hint.HintNumber == other.HintNumber) {
                    Debug.LogError($"ヒントの番号が同じです {hint.HintNumber}番");
                }

                return hint.HintNumber - other.HintNumber;
            });

            // Both queues are filled in one pass so the n-th hint and the n-th press points always
            // belong together.
            hints.ForEach(hint => {
                _hints.Enqueue(hint);
                _pressPositionQueue.DownPosition.Enqueue(hint.StartPosition);
                _pressPositionQueue.UpPosition.Enqueue(hint.EndPosition);
            });
        }

        public void EnableNextHint() {
            // Returns when hints are off or no live finger exists.
            if (!_isEnable || !_fingerNavigate) {
                return;
            }

            // Everything is hidden first, so once the queue is empty no hint and no finger stay
            // visible.
            _preHint?.Hide();
            _fingerNavigate.Hide();
            if (_hints.Count <= 0) {
                return;
            }

            _preHint = _hints.Dequeue();
            _preHint.Show();
            // The finger moves along the dequeued hint's line over FingerNavigateTime seconds.
            _fingerNavigate.Navigate(_preHint.StartPosition, _preHint.EndPosition, FingerNavigateTime);
        }

        private void Awake() {
            var flow = this.GetManager<SceneFlow>();
            flow.NavigationService
                .InitializeSequence
                .Do
                .Recieve(state =>
                    Observable.NextFrame()
                        .Do(_ => {
                            DestroyAll();
                            FetchHint();
                            HideAll();
                            // Any argument that is not a StageArgument, including null, leaves
                            // hints disabled.
                            var stageArgument = state.Argument as CutTheBalloon.Scene.Argument.StageArgument;
                            var isStageScene = stageArgument != null;
                            Debug.Log($"h:{isStageScene} _ {isStageScene && stageArgument.UseHint}");
                            _isEnable = isStageScene && stageArgument.UseHint;
                        })
                        .AsUnitObservable()
                        .Take(1)).AddTo(this);

            flow.NavigationService
                .Navigated
                .AsObservable
                .Where(_ => _isEnable)
                .Subscribe(argument => {
                    // A Slicer2DController must exist in the loaded scene at this point.
                    Slicer2DController slicer2DController = FindObjectOfType<Slicer2DController>();
                    slicer2DController.PressPositionQueue = _pressPositionQueue;

                    // A fresh finger is created on each navigation and starts hidden until the
                    // first hint is enabled.
                    _fingerNavigate = new GameObject("FingerNavigate").AddComponent<FingerNavigate>();
                    _fingerNavigate.SpriteRenderer.sortingOrder = FingerSpriteOrder;
                    _fingerNavigate.Hide();

                    Observable.Timer(TimeSpan.FromSeconds(FirstHintTime))
                        .Subscribe(l => { EnableNextHint(); });
                }).AddTo(this);

            //カットされた場合ヒントを有効
            GameEvent.Cut.ReceiveAsObservable
                .Subscribe(anchor => { EnableNextHint(); }).AddTo(this);
        }

        /// <summary>
        /// Hides only queued hints; _preHint is dropped by DestroyAll before this runs.
        /// </summary>
        private void HideAll() {
            foreach (var hint in _hints) {
                hint.Hide();
            }
        }

        private void DestroyAll() {
            _hints.Clear();
            _preHint = null;
        }
    }
}
