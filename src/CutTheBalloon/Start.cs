using Game.Scripts.Firebase;
using PrimeFramework.DI;
using PrimeFramework.Procedure.Scene;
using UniRx;
using UnityEngine;

namespace CutTheBalloon
{
    /// <summary>
    /// The game's start, called by the engine at launch: binds what nothing else starts and opens Home.
    /// </summary>
    public static class Start
    {
        [RuntimeInitializeOnLoadMethod]
        private static void Launch()
        {
            Container.BindToManager<FirebaseManager>();
            Container.BindToManager<SceneFlow>().NavigationService.Navigator.MoveNavigate
                .NavigateAsyncAsObservable(SceneInfo.SceneName(SceneInfo.SceneEnum.CutTheBalloon_Scenes_Home))
                .Subscribe();
        }
    }
}
