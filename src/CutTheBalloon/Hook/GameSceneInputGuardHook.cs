/*
 * Blocks input with an overlay guard from just before a scene starts loading until that scene's
 * initialization has finished. Both steps use the same guard key, so the unguard lifts exactly the
 * guard set here.
 */
using PrimeFramework.DI;
using PrimeFramework.Hook;
using PrimeFramework.Procedure.Scene;
using UniRx;

namespace CutTheBalloon.Hook {
    public class GameSceneInputGuardHook : Hooker {
        private SceneFlow _flow;
        private const string MoveSceneInputGuard = "MoveSceneInputGuard";

        public override void Hook(object present, object baseManager) {
            _flow = (SceneFlow)baseManager;
            SetInputGuard();
        }

        private void SetInputGuard() {
            var inputGuard = this.GetManager<PrimeFramework.URP.InputGuard.InputGuard>();
            // Runs before scene loading, so taps cannot land while scenes swap.
            _flow.NavigationService.SceneLoadingSequence.Before
                .Recieve(o =>
                    Observable.ReturnUnit()
                        .ForEachAsync(unit => { inputGuard.OverlayGuard.GuardService.Guard(MoveSceneInputGuard); })
                ).AddTo(this);

            // Runs after initialization, so input comes back only once the new scene is set up.
            _flow.NavigationService.InitializeSequence.After
                .Recieve(o =>
                    Observable.ReturnUnit()
                        .ForEachAsync(unit => { inputGuard.OverlayGuard.GuardService.Unguard(MoveSceneInputGuard); })
                ).AddTo(this);
        }
    }
}
