/*
 * Shows the outcome of a stage. It fills the star display and the shop button from the
 * StageArgument passed by navigation, and grants one orb with a reward dialog on each video ad
 * click. Every object in _animateObjects is hidden in Awake. If the previous scene was not the
 * shop, they appear one by one after the star twinkle animation, a 0.5 s pause and the win sound.
 * Otherwise they all appear at once. The staged reveal empties the list as it goes, so the list
 * holds only the objects still hidden.
 */
namespace CutTheBalloon.Scene
{
    using CutTheBalloon.Audio;
    using CutTheBalloon.Database;
    using CutTheBalloon.Scene.Argument;
    using CutTheBalloon.UI;
    using CutTheBalloon.UI.CustomButton;
    using CutTheBalloon.UI.Screen;
    using PrimeFramework.Audio;
    using PrimeFramework.DI;
    using PrimeFramework.Procedure.Scene;
    using PrimeFramework.Semantic;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UniRx;
    using UnityEngine;

    /// <summary>  
    /// メイン画面内の結果シーン
    /// </summary>
    public class ResultScene : SceneBase
    {
        #region Field
        #region Serialize Field
        /// <summary>
        /// 星
        /// </summary>
        [SerializeField]
        private TripleStars _scoreStars = null;

        /// <summary>
        /// クリアした時に表示する画像
        /// </summary>
        [SerializeField] 
        private GameObject _frameCompleted = null;

        /// <summary>
        /// ボタン : 動画広告
        /// </summary>
        [SerializeField] 
        private ButtonVideoAd _btnVideoAd = null;

        /// <summary>
        /// ボタン : ショップ
        /// </summary>
        [SerializeField] 
        private ButtonSceneMove _btnShop = null;

        /// <summary>
        /// オブジェクトのリスト
        /// </summary>
        [SerializeField]
        private List<GameObject> _animateObjects = null;
        #endregion
        #endregion

        #region MonoBehaviour Members
        /// <summary>
        /// Awake runs before Start, so every object is already hidden when Start chooses how to
        /// reveal them.
        /// </summary>
        private void Awake()
        {
            this._animateObjects.ForEach(obj => obj.SetActive(false));
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        private void Start()
        {
            // The as cast gives null when the latest navigation argument is not a StageArgument;
            // the stars and the shop button then keep whatever they had.
            var sceneArg = this.GetManager<SceneFlow>().NavigationService.LatestArgument as StageArgument;
            if (sceneArg != null)
            {
                // 星のUIを更新
                this._scoreStars.StarsProperty.SetValueAndForceNotify(sceneArg.StarCount);
                // ForceNotify makes subscribers run even when the new value equals the current
                // one, so both UIs refresh each time.
                this._btnShop.ArgumentProperty.SetValueAndForceNotify(sceneArg);
            }

            this._btnVideoAd
                .OnClickVideoAdAsObservable
                .Subscribe(_ =>
                {
                    // Each click notification shows the reward dialog and adds one orb; the orb
                    // update's result is not handled.
                    Dialog.Show(new Dialog.ConfirmMessage("Reward", "Orb +1", "OK"));
                    Database<CutTheBalloon.Database.UserDatabase>
                        .Instance
                        .UserRecord
                        .OrbUpdateAsObservable(1)
                        .Subscribe();
                });

            // Compares scene names: coming back from the shop skips the staged reveal, and any
            // other previous scene plays it.
            if (SceneInfo.SceneName(SceneInfo.SceneEnum.CutTheBalloon_Scenes_Shop) != this.GetManager<SceneFlow>().NavigationService.OldScene)
            {

                // 再生が終わったら
                this._scoreStars
                    .PlayTwinkleAnimationAsObservable()
                    .DoOnCompleted(() =>
                {
                    Observable
                        .Timer(TimeSpan.FromSeconds(0.5f))
                        .DoOnCompleted(() =>
                        {
                            this.GetManager<Sound>().SePlayer.Play(SourceType.Se.Win);

                            // Every 0.25 s the first remaining object is shown and then removed.
                            // TakeWhile ends the interval once the list is empty. With five
                            // objects, the last appears 1.25 s after the win sound.
                            Observable
                                .Interval(TimeSpan.FromSeconds(0.25f))
                                .TakeWhile(_ => 0 < this._animateObjects.Count)
                                .Select(_ => this._animateObjects.First())
                                .Subscribe(obj =>
                                {
                                    obj.SetActive(true);
                                    // Removing the object keeps First() pointing at the next
                                    // hidden one. AddTo(this) disposes the interval when this
                                    // object is destroyed.
                                    this._animateObjects.Remove(obj);
                                })
                                .AddTo(this);
                        })
                        .Subscribe()
                        .AddTo(this);
                })
                .Subscribe()
                .AddTo(this);
            }
            else
            {
                this._animateObjects.ForEach(obj => obj.SetActive(true));

            }
        }
        #endregion
    }
}
