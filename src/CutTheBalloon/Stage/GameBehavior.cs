/*
 * Wires the game sequence's states to analytics, scene reloads, interstitial ads and the clear
 * flow. The start, gaming, game-over and restart handlers do nothing unless the latest navigated
 * scene is a stage scene. Game over and restart record a failed level, bump the retry count and
 * reload the stage additively. Unless ads are removed, a frequency-capped interstitial is shown
 * first. On clear, input is guarded before the result state. Afterwards a one-to-three star score
 * is computed, saved, and passed to the result scene, which is opened one second later when the
 * guard is released.
 */
using System;
using System.Linq;
using CutTheBalloon.Database;
using CutTheBalloon.Event;
using PrimeFramework.Ads;
using PrimeFramework.DI;
using PrimeFramework.Event;
using PrimeFramework.Semantic;
using PrimeFramework.URP.Transition;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CutTheBalloon.Stage
{
    public class GameBehavior : MonoBehaviour
    {
        private const string GameClearInputGuard = "GameClearInputGuard";
        [SerializeField] private GameSequence _gameSequence;
        /// <summary>
        /// Static, so the game-over and restart paths share one cap object, and it outlives scene
        /// reloads.
        /// </summary>
        private static readonly FrequencyCap RetryFrequencyCap = new FrequencyCap() { Key = "RetryInterstitialAd", Intarval = 3 };
        
        void Awake()
        {
            _gameSequence.StartState.Do.Recieve(_ =>
                {
                        // Runs the body once on subscription and returns an observable that
                        // completes right after it, as each state handler here does.
                        return Observable.ReturnUnit().ForEachAsync(unit =>
                        {
                            // Skips all work when the latest scene is not listed among the stage
                            // scenes.
                            if (!SceneInfo.StageNames.Contains(this.GetManager<PrimeFramework.Procedure.Scene.SceneFlow>().NavigationService.LatestScene))
                                return;
                            
                            Debug.Log("ゲーム開始演出");
                            var argument = this.GetManager<PrimeFramework.Procedure.Scene.SceneFlow>().NavigationService.LatestArgument as Scene.Argument.StageArgument;
                            // When the argument is a stage argument, its Stage.Text must parse as
                            // an integer level number, otherwise int.Parse throws.
                            if (argument != null) this.GetManager<PrimeFramework.Analytics.AnalyticsManager>().StageRecord.LevelStart(int.Parse(argument.Stage.Text));
                        });
                })
                .AddTo(this);

            _gameSequence.GamingState.Do.Recieve(_ =>
                {
                        return Observable.ReturnUnit().ForEachAsync(unit =>
                        {
                            if (!SceneInfo.StageNames.Contains(this.GetManager<PrimeFramework.Procedure.Scene.SceneFlow>().NavigationService.LatestScene))
                                return;
                            
                            Debug.Log("ゲーム中");
                        });
                })
                .AddTo(this);

            _gameSequence.GameOverState.Do.Recieve(_ =>
                {
                        return Observable.ReturnUnit().ForEachAsync(unit =>
                        {
                            if (!SceneInfo.StageNames.Contains(this.GetManager<PrimeFramework.Procedure.Scene.SceneFlow>().NavigationService.LatestScene))
                                return;
                            
                            Debug.Log("ゲームオーバー");
                            var argument = this.GetManager<PrimeFramework.Procedure.Scene.SceneFlow>().NavigationService.LatestArgument as Scene.Argument.StageArgument;
                            // Unlike the start handler, this path reads argument without a null
                            // check, so the latest argument must be a StageArgument here.
                            this.GetManager<PrimeFramework.Analytics.AnalyticsManager>().StageRecord.LevelFail(int.Parse(argument.Stage.Text));
                            // argument is the same object as flow.LatestArgument, so the reloaded
                            // stage receives the incremented retry count.
                            argument.IncrementRetry();
                            var flow = this.GetManager<PrimeFramework.Procedure.Scene.SceneFlow>().NavigationService;
                            var sceneName = flow.LatestScene;

                            if (this.GetManager<PrimeFrameworkExternal.Purchase.PurchaseManager>().IsAdRemoved)
                            {
                                flow.Navigator.MoveNavigate.NavigateAsyncAsObservable(sceneName, flow.LatestArgument, LoadSceneMode.Additive).Subscribe();
                            }
                            else
                            {
                                // Concat starts navigation only after the ad observable completes.
                                // CatchIgnore logs any ad error and turns it into completion, so
                                // the reload still happens.
                                Observable.Concat(
                                    this.GetManager<AdManager>().ShowInterstitialAsObservable(RetryFrequencyCap).CatchIgnore((Exception ex) => Debug.LogException(ex)),
                                    flow.Navigator.MoveNavigate.NavigateAsyncAsObservable(sceneName, flow.LatestArgument, LoadSceneMode.Additive))
                                .Subscribe();
                            }
                        });
                })
                .AddTo(this);

            _gameSequence.RestartState.Do.Recieve(_ =>
                {
                        return Observable.ReturnUnit().ForEachAsync(unit =>
                        {
                            if (!SceneInfo.StageNames.Contains(this.GetManager<PrimeFramework.Procedure.Scene.SceneFlow>().NavigationService.LatestScene))
                                return;
                            
                            Debug.Log("リスタート");
                            var argument = this.GetManager<PrimeFramework.Procedure.Scene.SceneFlow>().NavigationService.LatestArgument as Scene.Argument.StageArgument;
                            // A restart of a known stage is logged as a level fail.
                            if (argument != null) this.GetManager<PrimeFramework.Analytics.AnalyticsManager>().StageRecord.LevelFail(int.Parse(argument.Stage.Text));
                            // Without a stage argument, the active scene's path is reloaded and a
                            // null argument is passed.
                            var sceneName = argument != null ? argument.Stage.StagePath : UnityEngine.SceneManagement.SceneManager.GetActiveScene().path;
                            argument?.IncrementRetry();
                            
                            if (this.GetManager<PrimeFrameworkExternal.Purchase.PurchaseManager>().IsAdRemoved)
                            {
                                this.GetManager<PrimeFramework.Procedure.Scene.SceneFlow>().NavigationService.Navigator.MoveNavigate.NavigateAsyncAsObservable(sceneName, argument, LoadSceneMode.Additive).Subscribe();
                            }
                            else
                            {
                                Observable.Concat(
                                    this.GetManager<AdManager>().ShowInterstitialAsObservable(RetryFrequencyCap).CatchIgnore((Exception ex) => Debug.LogException(ex)),
                                    this.GetManager<PrimeFramework.Procedure.Scene.SceneFlow>().NavigationService.Navigator.MoveNavigate.NavigateAsyncAsObservable(sceneName, argument, LoadSceneMode.Additive))
                                .Subscribe();
                            }
                        });
                })
                .AddTo(this);
                
                _gameSequence.ResultState.Before.Recieve(o =>
                {
                    
                        return Observable.ReturnUnit().ForEachAsync(_ =>
                        {
                            var guard = this.GetManager<PrimeFramework.URP.InputGuard.InputGuard>();
                            // Blocks input under the GameClearInputGuard key. The result handler's
                            // one-second timer releases it.
                            guard.OverlayGuard.GuardService.Guard(GameClearInputGuard);
                        });
                });

                _gameSequence.ResultState.After.Recieve(o =>
                {
                        return Observable.ReturnUnit().ForEachAsync(unit =>
                        {
                            var nextScene = SceneInfo.SceneName(SceneInfo.SceneEnum.CutTheBalloon_Scenes_Result);
                            var argument = this.GetManager<PrimeFramework.Procedure.Scene.SceneFlow>().NavigationService.LatestArgument as CutTheBalloon.Scene.Argument.StageArgument;
                            var cutCount = UI.SlicesCounter.CutCountProperty.Value;

                            // Stars equal 3 plus the stage's expected cut count minus the cuts
                            // used, clamped to 1..3. For example, with expected 2: 2 cuts gives 3,
                            // 3 cuts gives 2, and 5 cuts gives 0, clamped to 1.
                            var score = 3 + argument.Stage.CutCount - cutCount;
                            if (score < 1)
                                score = 1;
                            if (3 < score)
                                score = 3;

                            // Records the completion, saves the score, and builds the result
                            // argument carrying that score. One second later it unguards input and
                            // opens the result scene.
                            Action onComplete = () =>
                            {
                                var latestArgument = this.GetManager<PrimeFramework.Procedure.Scene.SceneFlow>().NavigationService.LatestArgument as CutTheBalloon.Scene.Argument.StageArgument;
                                this.GetManager<PrimeFramework.Analytics.AnalyticsManager>().StageRecord.LevelComplete(int.Parse(latestArgument.Stage.Text));
                                Database<UserDatabase>.Instance.StageRecord.UpdateStageScoreAsObservable(argument.Stage.StagePath, score).Subscribe();
                                // score is read when onComplete runs, not when it is defined, so
                                // the two-star path below can raise it first.
                                var nextArgument = new CutTheBalloon.Scene.Argument.StageArgument(argument.Stage, argument.UseHint, score);
                                
                                Observable.Timer(TimeSpan.FromSeconds(1)).DoOnCompleted(() =>
                                {
                                    var guard = this.GetManager<PrimeFramework.URP.InputGuard.InputGuard>();
                                    guard.OverlayGuard.GuardService.Unguard(GameClearInputGuard);
                                    this.GetManager<PrimeFramework.Procedure.Scene.SceneFlow>().NavigationService.Navigator.MoveNavigate.NavigateAsyncAsObservable(nextScene, nextArgument, LoadSceneMode.Additive).Subscribe();
                                })
                                .Subscribe()
                                .AddTo(this);
                            };

                            // Only a two-star result shows the star-collect screen, after half a
                            // second. Other scores go straight on.
                            if (score == 2)
                            {
                                // If the screen emits before completing, score becomes 3 before
                                // onComplete runs, so 3 is saved and passed on. If it completes
                                // without emitting, 2 is kept.
                                Observable.Timer(TimeSpan.FromSeconds(.5f))
                                    .SelectMany(_ => UI.Screen.StarCollectScreen.ShowAsObservable().DoOnCompleted(onComplete))
                                    .Subscribe(_ => score = 3)
                                    .AddTo(this);
                            }
                            else
                            {
                                onComplete();
                            }
                        });
                })
                .AddTo(this);
        }
    }
}
