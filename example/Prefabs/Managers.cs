using CutTheBalloon.Database;
using CutTheBalloon.Hook;
using UnityEngine;

namespace Example
{
    internal static partial class Prefabs
    {
        /// <summary>
        /// The manager prefabs at Managers/&lt;TypeName&gt;, each with its hooks and assets.
        /// </summary>
        private static void RegisterManagers()
        {
            Build.Prefab("Managers/UserDatabase", root =>
            {
                root.AddComponent<UserDatabase>();
                root.AddComponent<StageDataHook>()
                    .Set("_productionAsset", Resources.Load<StageScriptableObject>("Database/Stage"));
            });
        }
    }
}
