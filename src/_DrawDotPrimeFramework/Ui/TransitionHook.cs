/*
 * Connects scene navigation to a fade canvas that is opened when Hook runs. Before loading, it
 * fades in and then unloads the previous scene. The load step waits 0.1 s, and after
 * initialization it fades out. When there is no previous scene, both fade steps finish at once.
 */
using System;
using PrimeFramework.DI;
using PrimeFramework.Hook;
using PrimeFramework.Procedure.Scene;
using PrimeFramework.URP.Transition;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;

namespace _DrawDotPrimeFramework.Ui
{
    public class TransitionHook : Hooker
    {
        public TransitionHook()
        {
        }

        /// <inheritdoc cref="IHooker.Hook"/>
        public override void Hook(object present, object baseManager)
        {
            // baseManager must be a SceneFlow, or the cast throws.
            var flow = (SceneFlow) baseManager;
            var transition = this.GetManager<Transition>();
            var fader = transition.Open("UI/Transition/FadeCanvas");
            
            // 遷移の事前に
            flow.NavigationService.SceneLoadingSequence.Before.Recieve(arugment =>
            {
                Debug.LogFormat($"{arugment.BeforeScene} → {arugment.AfterScene}");

                // 前のシーン
                var beforeSceneFileName = PrimeFramework.Utilities.Scene.SceneUtility.FileName(arugment.BeforeScene);
                // The scene is looked up now, but its isLoaded state is checked only after the
                // fade-in completes, so the old scene is unloaded while covered by the fader.
                var beforeSceneData = SceneManager.GetSceneByName(beforeSceneFileName);
                
                // 1個目のシーンがなかったら。
                if (string.IsNullOrEmpty(beforeSceneFileName))
                {
                    // Emits one unit and completes without doing anything, letting the sequence
                    // continue at once.
                    return Observable.ReturnUnit()
                    .ForEachAsync(unit =>
                    {
                        // 何も実行しない。
                    });
                }

                // フェーダーをフェードインして
                // フェードインを掛け終了したらシーンの情報があったらアンインストールを行う
                return fader.FadeIn(0.5f)
                    .AsUnitObservable()
                    .DoOnCompleted(() =>
                { 
                    // 開始地点のシーンが存在していたらシーンのアンインストール処理を掛ける
                    if (beforeSceneData.isLoaded)
                    {
                        // 前のシーンを破棄
                        SceneManager.UnloadScene(beforeSceneData);
                    }
                });
            });

            // Tests the raw BeforeScene value, not the derived file name, to decide whether to
            // fade out.
            flow.NavigationService.InitializeSequence.After.Recieve(arugment =>
            {
                return string.IsNullOrEmpty(arugment.BeforeScene)
                    // 前のシーンが存在しない場合
                    ? Observable.ReturnUnit()
                        .ForEachAsync(unit =>
                        {
                            // 何もしない
                        })
                    // 存在する場合
                    : fader.FadeOut(0.5f).AsUnitObservable();
            });


            // 遷移
            flow.NavigationService.SceneLoadingSequence.Do.Recieve(argument =>
            {
                // The load step only waits 0.1 seconds before completing.
                return Observable.Timer(TimeSpan.FromSeconds(0.1f)).AsUnitObservable();
            });
        }
    }
}
