/*
 * Shows a finger sprite that moves from a start point to an end point on a looping DOTween
 * sequence, to guide the player's swipe. Navigate sets the path and builds the tween, while Show,
 * Hide and Stop only toggle the renderer and restart, pause or kill that tween.
 */
using DG.Tweening;
using UnityEngine;

namespace CutTheBalloon.Hint {
    /// <summary>
    /// 指で操作する時に使用するヒントオブジェクト
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class FingerNavigate : MonoBehaviour, IHint {
        private const string FingerImagePath = "Sprites/Hint/Finger";
        private const int EndlessLoop = -1;
        public SpriteRenderer SpriteRenderer;
        private Sequence _sequence;

        private void Awake() {
            // Set in Awake so the renderer exists as soon as AddComponent returns; HintBehavior
            // sets its sorting order immediately after adding this component.
            SpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        }

        private void Start() {
            // The finger image is loaded from Resources at FingerImagePath, so a sprite must exist
            // there.
            SpriteRenderer.sprite = Resources.Load<Sprite>(FingerImagePath);
        }

        /// <summary>
        /// ヒントがどの順番で使われているのか挿入されている番号
        /// </summary>
        public int HintNumber { get; }

        public Vector3 StartPosition { get; private set; }
        public Vector3 EndPosition { get; private set; }

        public void Hide() {
            SpriteRenderer.enabled = false;
            _sequence?.Pause();
        }

        public void Show() {
            SpriteRenderer.enabled = true;
            // Restarts from the beginning with endless loops, undoing a Hide pause.
            _sequence?.Restart(true,EndlessLoop);
        }

        public void Stop() {
            SpriteRenderer.enabled = false;
            _sequence?.Kill();
        }

        /// <summary>
        /// 開始位置から終点ポジションまで指で誘導する
        /// </summary>
        /// <param name="startPosition">最初いる場所</param>
        /// <param name="endPosition">最終地点</param>
        /// <param name="time">かかる時間</param>
        /// <param name="ease">補完カーブ</param>
        public void Navigate(Vector3 startPosition, Vector3 endPosition, float time, Ease ease = Ease.InOutQuad) {
            SpriteRenderer.enabled = true;
            StartPosition = startPosition;
            EndPosition = endPosition;
            gameObject.transform.position = startPosition;

            // Any earlier tween is killed before a new one is built, so repeated calls never leave
            // two moves fighting over the transform.
            _sequence?.Kill();
            _sequence = DOTween.Sequence();
            // Each loop jumps back to startPosition and moves again to EndPosition over time
            // seconds.
            _sequence.SetLoops(EndlessLoop)
                .Append(gameObject.transform.DOMove(EndPosition, time))
                .SetEase(ease)
                .Play();
        }

        private void OnDestroy() {
            _sequence?.Kill();
        }
    }
}
