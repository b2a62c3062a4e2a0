/*
 * Registers the window canvases and the screens shown in them as prefabs built in code. Each
 * window is a canvas ordered relative to InputGuard.OverlaySortingOrder, with one presenter
 * component. The dialog and useful windows share the same offset, and the HUD window sits ten
 * below them. Screens add their child UI objects and hand them to presenters through Set, with the
 * field name given as a string.
 */
using CutTheBalloon.UI.CustomButton;
using CutTheBalloon.UI.Screen;
using CutTheBalloon.UI.Window;
using PrimeFramework.URP.DIalog;
using PrimeFramework.URP.HUD;
using PrimeFramework.URP.InputGuard;
using PrimeFramework.URP.Window;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    internal static partial class Prefabs
    {
        /// <summary>
        /// The windows and the screens opened in them.
        /// </summary>
        private static void RegisterWindows()
        {
            Build.Prefab("UI/Window/DialogWindow", root => WindowPrefab<ModalWindow>(root, InputGuard.OverlaySortingOrder + 20));
            Build.Prefab("UI/Window/HUDWindow", root => WindowPrefab<WindowPresenterBase>(root, InputGuard.OverlaySortingOrder + 10));
            Build.Prefab("Ui/Window/UsefulWindow", root => WindowPrefab<UsefulWindow>(root, InputGuard.OverlaySortingOrder + 20));

            // Confirm and notice screens share one layout and differ only in the button's caption.
            Build.Prefab("UI/Screen/Dialog/ConfirmScreen", root => ConfirmPrefab(root, "OK"));
            Build.Prefab("UI/Screen/Dialog/NoticeScreen", root => ConfirmPrefab(root, "Close"));

            Build.Prefab("UI/Screen/HUD/TextHUD", root =>
            {
                root.AddComponent<RectTransform>();
                root.AddComponent<TextHUD>().Set("_tmpText", Build.Add<TextMeshProUGUI>("Text", root.transform));
            });

            Build.Prefab("Ui/Screen/StarCollectScreen", root =>
            {
                root.AddComponent<RectTransform>();
                Build.Add<TextMeshProUGUI>("Message", root.transform).text = "Watch a video to collect a star?";
                var video = WindowButton("VideoAdButton", root.transform, "Watch");
                // The ButtonVideoAd is handed the Button on its own object. The screen is then
                // given that same ButtonVideoAd, so the screen and the ad component act on one
                // button.
                video.gameObject.AddComponent<ButtonVideoAd>().Set("_btnVideoAd", video);
                // GetComponent finds the ButtonVideoAd added on the line above, so that line must
                // come first.
                root.AddComponent<StarCollectScreen>()
                    .Set("_btnVideoAd", video.GetComponent<ButtonVideoAd>())
                    .Set("_btnSkip", WindowButton("SkipButton", root.transform, "Skip"));
            });
        }

        /// <summary>A canvas above the input-guard overlay holding window presenter T.</summary>
        private static void WindowPrefab<T>(GameObject root, int sortingOrder) where T : WindowPresenterBase
        {
            root.AddComponent<RectTransform>();
            var canvas = root.AddComponent<Canvas>();
            // overrideSorting lets this canvas use its own order even when it is nested under
            // another canvas.
            canvas.overrideSorting = true;
            canvas.sortingOrder = sortingOrder;
            // The raycaster lets the window's buttons receive clicks on this canvas.
            root.AddComponent<GraphicRaycaster>();
            root.AddComponent<T>();
        }

        private static void ConfirmPrefab(GameObject root, string buttonText)
        {
            root.AddComponent<RectTransform>();
            // The frame is added first, so it is the first child and draws beneath the title, body
            // and button added after it.
            Build.Add<Image>("Frame", root.transform);
            root.AddComponent<ConfirmScreenPresenter>()
                .Set("_title", Build.Add<TextMeshProUGUI>("Title", root.transform))
                .Set("_body", Build.Add<TextMeshProUGUI>("Body", root.transform))
                .Set("_okButton", WindowButton("OkButton", root.transform, buttonText));
        }

        /// <summary>A button with its image and a legacy Text label child.</summary>
        private static Button WindowButton(string name, Transform parent, string text)
        {
            var button = Build.Object(name, parent, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
            // Window buttons carry legacy Text labels, unlike the TMP labels of menu buttons, so
            // Show reads them through its Text lookup.
            Build.Add<Text>("Text", button.transform).text = text;
            return button;
        }
    }
}
