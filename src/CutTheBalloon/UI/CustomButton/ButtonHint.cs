/*
 * Hint button for a stage scene. Each time the scene flow initializes a scene, it stores the
 * incoming StageArgument and starts or stops the finger animation pointing at the button. It also
 * shows either the orb text or the video icon, depending on whether the user can spend an orb. A
 * click reloads the latest scene with a new StageArgument for the same stage. The reload is paid
 * for with one orb when possible, and otherwise by watching a reward ad.
 */
using CutTheBalloon.Audio;
using CutTheBalloon.Database;
using CutTheBalloon.Hint;
using CutTheBalloon.Scene.Argument;
using DG.Tweening;
using PrimeFramework.Ads;
using PrimeFramework.Audio;
using PrimeFramework.DI;
using PrimeFramework.Procedure.Scene;
using PrimeFramework.Semantic;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CutTheBalloon.UI.CustomButton
{
    /// <summary>
    /// ヒント用のボタン。押すとシーン遷移する
    /// </summary>
    public class ButtonHint : MonoBehaviour
    {
        /// <summary>
        /// Play count from which the finger appears. PlayCount 4 or more qualifies.
        /// </summary>
        const int ShowFingerCount = 4;
        /// <summary>
        /// Used both as the tween's scale on every axis and as its duration.
        /// </summary>
        const float FingerTime = 1.5f;

        [SerializeField] FingerNavigateForUgui _fingerNavigate;
        [SerializeField] Button            _btnHint;
        [SerializeField] TMP_Text          _txtOrb;
        [SerializeField] RawImage          _imgVideo;

        /// <summary>
        /// Null until scene initialization supplies a StageArgument, or when the argument has
        /// another type. While it is null, clicks are ignored and no finger is shown.
        /// </summary>
        StageArgument _stageArgument;

        void Awake()
        {
            _btnHint.OnClickAsObservable()
                .Subscribe(_ => OnClick())
                .AddTo(this);

            // Runs on every scene initialization. Returning ReturnUnit lets that step finish at
            // once.
            this.GetManager<SceneFlow>().NavigationService.InitializeSequence.Do
                .Recieve(argument =>
                {
                    _stageArgument = argument.Argument as StageArgument;

                    //ヒント表示する場合はFingerNavigateする
                    
                    if (IsShowFingerCondition())
                    {
                        
                        Navigate();
                    }
                    else
                    {
                        _fingerNavigate.Stop();
                    }

                    //オーブの有無によって表示を切り替える
                    _txtOrb.gameObject.SetActive(UserDatabase.Instance.UserRecord.UserData.CanUseOrb);
                    // Exactly one of the two indicators is active at a time.
                    _imgVideo.gameObject.SetActive(!UserDatabase.Instance.UserRecord.UserData.CanUseOrb);

                    return Observable.ReturnUnit();
                }).AddTo(this);
        }

        void OnClick()
        {
            if (_stageArgument == null) return;

            //Se再生
            this.GetManager<Sound>().SePlayer.Play(SourceType.Se.OK);

            // The orb decrement is started but not awaited before navigation begins.
            if (UserDatabase.Instance.UserRecord.UserData.CanUseOrb) //オーブで起動させる
            {
                UserDatabase.Instance.UserRecord.OrbUpdateAsObservable(-1).Subscribe();

                var navigationService = this.GetManager<SceneFlow>().NavigationService;
                var scenePath = navigationService.LatestScene;
                var argument = new StageArgument(_stageArgument.Stage, true, 3);
                navigationService.Navigator.MoveNavigate.NavigateAsyncAsObservable(scenePath, argument, LoadSceneMode.Single)
                    .Subscribe();
            }
            else //Videoで起動させる
            {
                // Navigation runs once for each value the reward observable emits. If it emits
                // nothing, the scene is not reloaded.
                this.GetManager<AdManager>().ShowRewardMovieAsObservable().Subscribe(_ =>
                {
                    var navigationService = this.GetManager<SceneFlow>().NavigationService;
                    var scenePath = navigationService.LatestScene;
                    var argument = new StageArgument(_stageArgument.Stage, true, 3);
                    navigationService.Navigator.MoveNavigate.NavigateAsyncAsObservable(scenePath, argument, LoadSceneMode.Single)
                        .Subscribe();
                });
            }
        }

        void OnDisable()
        {
            //一時SceneでDOTweenを止めないとエラー出ます
            _fingerNavigate.Stop();
        }

        //指の表示位置を更新する
        void Navigate()
        {
            _fingerNavigate.Navigate
                (
                 new Vector3(0.5f, 0.5f, 0.5f),
                 new Vector3(FingerTime, FingerTime, FingerTime),
                 FingerTime,
                 Ease.Flash
                );
        }

        /*ステージ最初の試行か  かつ  ステージ初となら指を出す*/
        bool IsShowFingerCondition()
        {
            // Without a stage argument, there is no finger.
            if (_stageArgument == null) return false;


            // Example: PlayCount 4 with UseHint false shows the finger. PlayCount 3 on another
            // stage hides it.
            var reachedPlayCount = _stageArgument.PlayCount >= ShowFingerCount;
            // World 1 stage 3 shows the finger from its first play, whatever the count.
            var Guardstage       = _stageArgument.Stage.StagePath == SceneInfo.StageName(SceneInfo.StageEnum.CutTheBalloon_Scenes_BuildStage_World1_Stage3);
            var firstTry         = !_stageArgument.UseHint;

            //ヒント未使用かつ
            //(規定回数プレイしたか、1-3のステージ)
            return firstTry && (reachedPlayCount || Guardstage);
        }
    }
}
