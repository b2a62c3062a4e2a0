using System;
using System.Collections.Generic;
using CutTheBalloon.Gimmick;
using CutTheBalloon.Scene;
using CutTheBalloon.Stage;
using CutTheBalloon.Stage.Rule;
using CutTheBalloon.UI;
using CutTheBalloon.UI.CustomButton;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Scenes = SceneInfo.SceneEnum;

namespace Example
{
    internal static partial class SceneBuilders
    {
        /// <summary>
        /// The Main scene (the stage's game sequence and the parts that hold it), the Result scene,
        /// and the plain stage layout every stage path of SceneInfo.StageNames loads.
        /// </summary>
        private static void RegisterStage()
        {
            // The cut controller GameSetting spawns on each navigation; the Gameplay part fills it.
            var cutController = Build.Prefab("Prefabs/CutController", GameplayCutController);

            StageScene(SceneInfo.SceneName(Scenes.CutTheBalloon_Scenes_Main), root =>
            {
                var sequence = Part<GameSequence>("GameSequence", root.transform);
                foreach (var type in new[] { typeof(GameBehavior), typeof(CutBehavior), typeof(FailureBehaviour), typeof(RestartBehaviour), typeof(ClearZoom) })
                {
                    ((MonoBehaviour)Build.Object(type.Name, root.transform).AddComponent(type)).Set("_gameSequence", sequence);
                }

                Part<GameSetting>("GameSetting", root.transform).Set("_cutControllerPrefab", cutController);
                GameplayMain(root);
            });

            StageScene(SceneInfo.SceneName(Scenes.CutTheBalloon_Scenes_Result), ResultLayout);
            foreach (var path in SceneInfo.StageNames) StageScene(path, StageLayout);
        }

        /// <summary>
        /// The plain stage: camera, rule, candy, cup and the character the clear zooms to.
        /// </summary>
        private static void StageLayout(GameObject root)
        {
            var camera = Build.Add<Camera>("Main Camera", root.transform);
            camera.tag = "MainCamera";
            camera.orthographic = true;
            camera.orthographicSize = 10f;
            camera.transform.position = new Vector3(0f, 0f, -10f);

            var rule = Build.Object("CupInRule", root.transform).AddComponent<DefaultCupInRule>();
            Part<RuleSet>("RuleSet", root.transform).Set("_rule", rule.gameObject);

            var candy = Build.Object("Candy", root.transform, typeof(CircleCollider2D), typeof(Rigidbody2D), typeof(DeadBehaviour));
            candy.tag = "CupInObject";
            candy.transform.position = new Vector3(0f, 5f);

            var cup = Build.Object("Cup", root.transform, typeof(BoxCollider2D), typeof(Cup));
            cup.GetComponent<BoxCollider2D>().isTrigger = true;
            cup.GetComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
            cup.transform.position = new Vector3(0f, -6f);

            // The character beside the cup; the Gameplay part makes it the Dog.
            Build.Object("Dog", root.transform).transform.position = new Vector3(0f, -7.5f);
            GameplayStage(root);
        }

        /// <summary>
        /// The result: stars, the completed frame and the buttons, revealed in turn.
        /// </summary>
        private static void ResultLayout(GameObject root)
        {
            root.AddComponent<RectTransform>();
            root.AddComponent<Canvas>();
            root.AddComponent<GraphicRaycaster>();
            var starsRow = Build.Object("Stars", root.transform, typeof(RectTransform));
            var toggles = new List<Toggle>();
            for (var i = 1; i <= 3; i++) toggles.Add(Build.Object("Star" + i, starsRow.transform, typeof(RectTransform), typeof(Toggle), typeof(Animator)).GetComponent<Toggle>());
            var stars = starsRow.AddComponent<TripleStars>().Set("_starToggles", toggles);

            var frame = Build.Object("FrameCompleted", root.transform, typeof(RectTransform), typeof(Image));
            Build.Add<TextMeshProUGUI>("Label", frame.transform).text = "COMPLETED!";
            var video = ResultButton("VideoAdButton", root, "+1 ORB");
            video.gameObject.AddComponent<ButtonVideoAd>().Set("_btnVideoAd", video);
            var shop = ResultButton("ShopButton", root, "SHOP");
            shop.gameObject.AddComponent<ButtonSceneMove>().Set("_btnContents", shop).Set("_nextSceneEnum", Scenes.CutTheBalloon_Scenes_Shop);
            var next = ResultButton("NextStageButton", root, "NEXT");
            next.gameObject.AddComponent<ButtonSceneMoveNextStage>().Set("_btnContents", next).Set("_txtTitle", next.GetComponentInChildren<TMP_Text>(true));
            var retry = ResultButton("RetryButton", root, "RETRY");
            retry.gameObject.AddComponent<Restart>().Set("_button", retry);

            Part<ResultScene>("ResultScene", root.transform)
                .Set("_scoreStars", stars).Set("_frameCompleted", frame)
                .Set("_btnVideoAd", video.GetComponent<ButtonVideoAd>()).Set("_btnShop", shop.GetComponent<ButtonSceneMove>())
                .Set("_animateObjects", new List<GameObject> { frame, video.gameObject, shop.gameObject, next.gameObject, retry.gameObject });
        }

        /// <summary>
        /// Registers a scene whose root (named after the scene) is filled while inactive, so every
        /// part wakes with its serialized fields set, as when the engine loads a scene.
        /// </summary>
        private static void StageScene(string path, Action<GameObject> fill)
        {
            SceneManager.RegisterBuilder(path, () =>
            {
                var root = new GameObject(path.Substring(path.LastIndexOf('/') + 1).Replace(".unity", ""));
                root.SetActive(false);
                fill(root);
                root.SetActive(true);
            });
        }

        /// <summary>A part added under an (inactive) parent, so it wakes when the scene activates.</summary>
        private static T Part<T>(string name, Transform parent) where T : Component => Build.Object(name, parent).AddComponent<T>();

        private static Button ResultButton(string name, GameObject root, string text)
        {
            var button = Build.Object(name, root.transform, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
            Build.Add<TextMeshProUGUI>("Label", button.transform).text = text;
            return button;
        }
    }
}
