/*
 * Pulses a UI finger image by scaling it between two scales on a looping DOTween sequence. It
 * shares the show, hide and stop contract of FingerNavigate, but StartPosition and EndPosition
 * hold scales rather than positions.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace CutTheBalloon.Hint {
    /// <summary>
    /// 指で操作する時に使用するヒントオブジェクト
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class FingerNavigateForUgui : MonoBehaviour, IHint {
        private const int EndlessLoop = -1;
        public Image Image;
        private Sequence _sequence;

        private void Awake() {
            Image = gameObject.GetComponent<Image>();
        }

        /// <summary>
        /// ヒントがどの順番で使われているのか挿入されている番号
        /// </summary>
        public int HintNumber { get; }

        public Vector3 StartPosition { get; private set; }
        public Vector3 EndPosition { get; private set; }

        public void Hide() {
            Image.enabled = false;
            _sequence?.Pause();
        }

        public void Show() {
            Image.enabled = true;
            // Restarts the scale pulse from the beginning with endless loops.
            _sequence?.Restart(true,EndlessLoop);
        }

        public void Stop() {
            Image.enabled = false;
            _sequence?.Kill();
        }

        /// <summary>
        /// 開始スケールと終了スケールの間で指を拡縮させる
        /// </summary>
        /// <param name="startScale">開始スケール</param>
        /// <param name="endScale">終了スケール</param>
        /// <param name="time">かかる時間</param>
        /// <param name="ease">補完カーブ</param>
        public void Navigate(Vector3 startScale, Vector3 endScale, float time, Ease ease = Ease.InOutQuad) {
            Image.enabled = true;
            StartPosition = startScale;
            EndPosition = endScale;
            gameObject.transform.localScale = startScale;

            _sequence?.Kill();
            _sequence = DOTween.Sequence();
            // Each loop grows to the end scale and back in half the time each; with time 1.5 each
            // half takes 0.75 seconds.
            _sequence.SetLoops(EndlessLoop)
                .Append(gameObject.transform.DOScale(EndPosition, time/2))
                .Append(gameObject.transform.DOScale(startScale, time/2))
                .SetEase(ease)
                .Play();
        }

        private void OnDestroy() {
            _sequence?.Kill();
        }
    }
}
