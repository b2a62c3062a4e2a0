/*
 * Registers two prefabs by path: the scene flow manager object with SceneFlow and its three hooks,
 * and a full-screen black fade canvas. The canvas starts fully transparent (alpha 0) and draws at
 * sorting order 1000, so raising its alpha covers canvases with lower orders, such as the Header
 * at 10.
 */
using _DrawDotPrimeFramework.Ui;
using CutTheBalloon.Hook;
using PrimeFramework.Procedure.Scene;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    internal static partial class Prefabs
    {
        /// <summary>
        /// The scene flow manager with its hooks, and the fade canvas its transition opens.
        /// </summary>
        private static void RegisterNavigation()
        {
            Build.Prefab("Managers/SceneFlow", root =>
            {
                root.AddComponent<SceneFlow>();
                root.AddComponent<GameSceneHook>();
                root.AddComponent<GameSceneInputGuardHook>();
                root.AddComponent<TransitionHook>();
            });

            Build.Prefab("UI/Transition/FadeCanvas", root =>
            {
                root.AddComponent<RectTransform>();
                root.AddComponent<Canvas>().sortingOrder = 1000;
                root.AddComponent<CanvasGroup>().alpha = 0f;
                root.AddComponent<Image>().color = Color.black;
            });
        }
    }
}
