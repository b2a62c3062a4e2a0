/*
 * When the game sequence enters its result state, this waits a short delay and then tweens the
 * main camera toward the first registered actor, shrinking its orthographic size to 60 percent.
 * The target point is clamped so the zoomed view stays inside the area the camera showed before,
 * measured around the world origin. Position and zoom are three tweens joined into one DOTween
 * sequence, which is wrapped as an observable. Disposing that observable kills the sequence.
 */
using System;
using System.Linq;
using CutTheBalloon.Database;
using CutTheBalloon.Event;
using CutTheBalloon.UI.Screen;
using DG.Tweening;
using PrimeFramework.Actor;
using PrimeFramework.DI;
using PrimeFramework.Event;
using PrimeFramework.Semantic;
using PrimeFramework.URP.Transition;
using PrimeFramework.Utilities.Cameras;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace CutTheBalloon.Stage
{
    public class ClearZoom : MonoBehaviour
    {
        [SerializeField] private GameSequence _gameSequence;
        /// <summary>
        /// Time plus DelayTime (1.25 s) bounds the whole result-state observable, while the tweens
        /// themselves run for MoveOffsetTime (0.96 s).
        /// </summary>
        private const float Time = 1f;
        private const float DelayTime = 0.25f;
        private const float MoveOffsetTime = 0.96f;
        private const float ZoomSize = 0.6f;
        private const float BaseAspectX = 0.5625f;

        void Awake()
        {
            _gameSequence.ResultState.Do.Recieve(_ =>
                {
                    var player = this.GetManager<Act>().Actors.First();
                    var cam = Camera.main;

                    var startObs = Observable.Timer(TimeSpan.FromSeconds(DelayTime)).AsUnitObservable();
                    var zoomedSize = cam.orthographicSize * ZoomSize;
                    // These are how far the camera may shift, across and up or down, so the zoomed
                    // view stays inside the unzoomed one, with BaseAspectX applied as width over
                    // height. For example, size 10 gives zoomed 6, rangeX 5.625 - 3.375 = 2.25 and
                    // rangeY 4.
                    var rangeX = cam.orthographicSize * BaseAspectX - zoomedSize * BaseAspectX;
                    var rangeY = cam.orthographicSize - zoomedSize;
                    var playerPos = player.transform.position;

                    // Clamps each coordinate to [-range, range]. A player at (3, -5), with the
                    // ranges above, yields a target of (2.25, -4).
                    var returnPosX = playerPos.x < 0 ? playerPos.x < -rangeX ? -rangeX : playerPos.x : rangeX < playerPos.x ? rangeX : playerPos.x;
                    var returnPosY = playerPos.y < 0 ? playerPos.y < -rangeY ? -rangeY : playerPos.y : rangeY < playerPos.y ? rangeY : playerPos.y;

                    var moveObs = MoveCamAsObservable(cam, new Vector2(returnPosX, returnPosY), ZoomSize, MoveOffsetTime);

                    // The move observable never completes on its own, so the timed Take is what
                    // ends this observable. Its disposal then kills the tween sequence.
                    return Observable.Concat(startObs, moveObs)
                        .Take(TimeSpan.FromSeconds(Time + DelayTime));
                })
                .AddTo(this);
        }

        private IObservable<Unit> MoveCamAsObservable(Camera cam, Vector2 targetPos, float zoomSize, float moveOffsetTime)
        {
            return Observable.Create<Unit>(observer =>
            {
                var seq = DOTween.Sequence();
                seq.Join(MoveCamX(cam, targetPos.x, moveOffsetTime));
                seq.Join(MoveCamY(cam, targetPos.y, moveOffsetTime));
                seq.Join(ZoomCam(cam, zoomSize, moveOffsetTime));
                seq.Play();

                return Disposable.Create(() => seq.Kill());
            });
        }

        /// <summary>ズームカメラ</summary>
        private Tween ZoomCam(Camera cam, float moveSize, float time)
        {
            float size = cam.orthographicSize;
            // moveSize is a factor: the tween ends at the size read above times moveSize. The null
            // check stops writes once the camera has been destroyed.
            return DOTween.To(() => size, tweenedSize =>
                {
                    if (cam != null)
                        cam.orthographicSize = tweenedSize;
                }
                , size * moveSize, time).SetEase(Ease.OutQuad);
        }
        
        /// <summary>X座標カメラを移動</summary>
        private Tween MoveCamX(Camera cam, float x, float time)
        {
            return cam.transform.DOMoveX(x, time).SetEase(Ease.OutQuad);
        }

        /// <summary>Y座標カメラを移動</summary>
        private Tween MoveCamY(Camera cam, float y, float time)
        {
            return cam.transform.DOMoveY(y, time).SetEase(Ease.OutQuad);
        }
        
        private IObservable<Unit> AreaFitAsObservable(Camera cam)
        {
            var area = new Area(16, -16, -9, 9, 9, 16);
            return Observable.EveryLateUpdate().AsUnitObservable().Delay(TimeSpan.FromTicks(1)).Do(_ => area.ModifyCameraInRange(cam.transform, cam.orthographicSize));
        }
    }
}
