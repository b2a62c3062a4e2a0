/*
 * Loads the Header scene and then the Main scene additively, one after the other, when the scene
 * flow invokes this hook. Concat starts the second load only after the first completes. When both
 * are done, the scene that was active before loading is made active again.
 */
using PrimeFramework.Hook;
using PrimeFramework.Procedure.Scene;
using UniRx;
using UnityEngine.SceneManagement;

namespace CutTheBalloon.Hook {
    public class GameSceneHook : Hooker {
        private SceneFlow _flow;

        public override void Hook(object present, object baseManager) {
            _flow = (SceneFlow)baseManager;
            Initialize();
        }

        private void Initialize() {
            // Captured before any load so it can be restored once both scenes are in.
            UnityEngine.SceneManagement.Scene activeScene = SceneManager.GetActiveScene();
            SceneManager.LoadSceneAsync(SceneInfo.SceneName(SceneInfo.SceneEnum.CutTheBalloon_Scenes_Header),
                    LoadSceneMode.Additive)
                .AsObservable()
                .Concat(SceneManager.LoadSceneAsync(SceneInfo.SceneName(SceneInfo.SceneEnum.CutTheBalloon_Scenes_Main),
                        LoadSceneMode.Additive)
                    .AsObservable())
                .DoOnCompleted(() => { SceneManager.SetActiveScene(activeScene); })
                .Subscribe();
        }
    }
}
