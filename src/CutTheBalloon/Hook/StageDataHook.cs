using CutTheBalloon.Database;
using PrimeFramework.Hook;
using UnityEngine;

namespace CutTheBalloon.Hook {
    /// <summary>
    /// Gives the user database its own copy of the stage data.
    /// </summary>
    public class StageDataHook : Hooker {
        [SerializeField]
        private StageScriptableObject _unityEditorOnlyAsset;
        [SerializeField]
        private StageScriptableObject _productionAsset;


        public override void Hook(object present, object baseManager) {
            var manager = (UserDatabase)baseManager;
            // A copy is made so changes at runtime do not touch the asset itself; the editor plays
            // its own stage data.
            manager.Stage = Instantiate(Application.isEditor ? _unityEditorOnlyAsset : _productionAsset);
        }
    }
}
