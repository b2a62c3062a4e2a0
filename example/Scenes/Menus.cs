/*
 * Registers the list item prefabs and the builders of the menu scenes and the Header scene, all
 * assembled in code. The three item prefabs are built first, so the scene builders can hand their
 * components to the scene presenters as templates. MenuScene gives each scene one root object with
 * a canvas and raycaster, named after the scene file. The helpers add buttons, contents containers
 * and switches under that root and wire them into presenters by field name through Set. ItemName
 * keeps renaming items so that typed commands can press them by what they show.
 */
using System.Collections.Generic;
using CutTheBalloon.Scene;
using CutTheBalloon.Stage;
using CutTheBalloon.UI;
using CutTheBalloon.UI.CustomButton;
using PrimeFramework.Purchase.Product;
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
        /// The menu scenes (Home, WorldSelect, StageSelect, Shop, Settings) and the Header.
        /// </summary>
        private static void RegisterMenus()
        {
            var worldItem = Build.Prefab("Prefabs/WorldSelectItem", root =>
            {
                // World items are named "World" plus their title text; StarCount is an extra TMP
                // child.
                var item = MenuItem<WorldSelectItem>(root, "World");
                item.Set("_txtStarCount", Build.Add<TextMeshProUGUI>("StarCount", root.transform));
            });
            var stageItem = Build.Prefab("Prefabs/StageSelectItem", root =>
            {
                var item = MenuItem<StageSelectItem>(root, "Stage");
                var stars = Build.Object("Stars", root.transform, typeof(RectTransform));
                var toggles = new List<Toggle>();
                // Three star toggles, Star1 to Star3, each with an animator, go under one Stars
                // object, and its TripleStars receives them in that order.
                for (var i = 1; i <= 3; i++) toggles.Add(Build.Object("Star" + i, stars.transform, typeof(Toggle), typeof(Animator)).GetComponent<Toggle>());
                item.Set("_tripleStars", stars.AddComponent<TripleStars>().Set("_starToggles", toggles));
            });
            var shopItem = Build.Prefab("Prefabs/ShopItem", root =>
            {
                // Passing false makes ItemName name shop items by their place in the list (Shop1,
                // Shop2, …) rather than by their title.
                var item = MenuItem<ShopItem>(root, "Shop", false);
                var ribbon = Build.Add<Image>("Ribbon", root.transform);
                item.Set("_imgRibbon", ribbon)
                    .Set("_txtRibbon", Build.Add<TextMeshProUGUI>("Text", ribbon.transform))
                    .Set("_txtPrice", Build.Add<TextMeshProUGUI>("Price", root.transform));
            });

            MenuScene(Scenes.CutTheBalloon_Scenes_Home, root =>
            {
                root.AddComponent<HomeScene>();
                // No scene is passed here; MenuMove sets the default scene value only if this
                // component is a ButtonSceneMove.
                MenuMove(MenuButton("PlayButton", root.transform, "PLAY").gameObject.AddComponent<ButtonSceneMoveLastStage>());
                MenuMove(MenuButton("WorldSelectButton", root.transform, "WORLDS").gameObject.AddComponent<ButtonSceneMove>(), Scenes.CutTheBalloon_Scenes_WorldSelect);
                var removeAd = MenuButton("RemoveAdButton", root.transform, "NO ADS");
                // The remove-ads and restore components each receive the button on their own
                // object through _button.
                removeAd.gameObject.AddComponent<ButtonRemoveAd>().Set("_button", removeAd);
                var restore = MenuButton("RestoreButton", root.transform, "RESTORE");
                restore.gameObject.AddComponent<ButtonRestore>().Set("_button", restore);
                // The shop opens from here and from the result screen: ButtonSceneReturn takes it back to
                // where it came from with the argument it was opened with, which a header shop button
                // would lose (StageSelect needs its World back).
                MenuMove(MenuButton("ShopButton", root.transform, "SHOP").gameObject.AddComponent<ButtonSceneMove>(), Scenes.CutTheBalloon_Scenes_Shop);
            });

            MenuScene(Scenes.CutTheBalloon_Scenes_WorldSelect, root =>
                root.AddComponent<WorldSelectScene>().Set("_itemPrefab", worldItem.GetComponent<WorldSelectItem>()).Set("_contentsParent", MenuContents(root)));

            MenuScene(Scenes.CutTheBalloon_Scenes_StageSelect, root =>
            {
                var scene = root.AddComponent<StageSelectScene>();
                // The next-world button gets an empty label. StageSelectScene receives that TMP
                // label to fill in, and an Arrow image is added inside the button.
                var next = MenuButton("NextWorldButton", root.transform, "");
                scene.Set("_itemPrefab", stageItem.GetComponent<StageSelectItem>())
                    .Set("_contentsParent", MenuContents(root))
                    .Set("_btnNextStage", next)
                    .Set("_txtNextStage", next.GetComponentInChildren<TMP_Text>())
                    .Set("_imgArrow", Build.Add<Image>("Arrow", next.transform));
            });

            MenuScene(Scenes.CutTheBalloon_Scenes_Shop, root =>
            {
                var scene = root.AddComponent<ShopScene>();
                var video = MenuButton("VideoAdButton", root.transform, "FREE ORB");
                // The video button is wired as on the star collect screen: the ButtonVideoAd holds
                // the button, and the scene holds the ButtonVideoAd.
                scene.Set("_btnVideoAd", video.gameObject.AddComponent<ButtonVideoAd>().Set("_btnVideoAd", video))
                    .Set("_shopItemPrefab", shopItem.GetComponent<ShopItem>())
                    .Set("_contentsParent", MenuContents(root));
            });

            MenuScene(Scenes.CutTheBalloon_Scenes_Settings, root =>
            {
                root.AddComponent<SettingScene>();
                // Each switch is told which setting it reflects through SettingSwitchToggle.Type.
                MenuSwitch("BgmToggle", root.transform, SettingSwitchToggle.Type.BGM);
                MenuSwitch("SeToggle", root.transform, SettingSwitchToggle.Type.SE);
                MenuSwitch("VibrationToggle", root.transform, SettingSwitchToggle.Type.VIBRATION);
            });

            MenuScene(Scenes.CutTheBalloon_Scenes_Header, root =>
            {
                // MenuScene has already added the root's Canvas, so GetComponent finds it. Order
                // 10 puts the Header above canvases left at the default order 0.
                root.GetComponent<Canvas>().sortingOrder = 10;
                var title = Build.Object("Title", root.transform, typeof(RectTransform));
                title.AddComponent<SceneTitle>()
                    .Set("_imgIcon", Build.Add<Image>("TitleIcon", title.transform))
                    .Set("_txtTitle", Build.Add<TextMeshProUGUI>("TitleText", title.transform));
                var counters = Build.Object("Counters", root.transform, typeof(RectTransform));
                var orb = Build.Add<TextMeshProUGUI>("OrbText", counters.transform);
                orb.gameObject.AddComponent<TextOrbValue>().Set("_txtOrbsValue", orb);
                var stars = Build.Add<TextMeshProUGUI>("StarsText", counters.transform);
                stars.gameObject.AddComponent<TextStarsValue>().Set("_txtStarsValue", stars);

                // MenuMove returns the component it wired, and the Header lists below take its
                // gameObject.
                var home = MenuMove(MenuButton("HomeButton", root.transform, "HOME").gameObject.AddComponent<ButtonSceneMove>(), Scenes.CutTheBalloon_Scenes_Home);
                var retry = MenuButton("RetryButton", root.transform, "RETRY");
                retry.gameObject.AddComponent<Restart>().Set("_button", retry);
                var back = MenuButton("BackButton", root.transform, "BACK");
                // BACK does not go through MenuMove, but gets its own button through the same
                // _btnContents field.
                back.gameObject.AddComponent<ButtonSceneReturn>().Set("_btnContents", back);
                var world = MenuMove(MenuButton("WorldButton", root.transform, "WORLDS").gameObject.AddComponent<ButtonSceneMove>(), Scenes.CutTheBalloon_Scenes_WorldSelect);
                var settings = MenuMove(MenuButton("SettingsButton", root.transform, "SETTINGS").gameObject.AddComponent<ButtonSceneMove>(), Scenes.CutTheBalloon_Scenes_Settings);
                var hint = MenuButton("HintButton", root.transform, "HINT");
                GameplayHint(hint);
                var slices = Build.Object("SlicesCounter", root.transform, typeof(RectTransform));
                slices.AddComponent<SlicesCounter>()
                    .Set("_imgIcon", Build.Add<Image>("KnifeIcon", slices.transform))
                    .Set("_txtKnifeCount", Build.Add<TextMeshProUGUI>("KnifeCount", slices.transform));

                // The Header receives its buttons and counters in three groups by place: left,
                // right and bottom centre.
                root.AddComponent<Header>()
                    .Set("_leftContents", new List<GameObject> { home.gameObject, retry.gameObject, back.gameObject, world.gameObject })
                    .Set("_rightContents", new List<GameObject> { settings.gameObject, hint.gameObject })
                    .Set("_bottomCenterContents", new List<GameObject> { counters, slices });
            });
        }

        /// <summary>Registers the builder of a scene: one canvas root named after the scene.</summary>
        private static void MenuScene(Scenes scene, System.Action<GameObject> fill)
        {
            // For a path such as "Assets/Scenes/Home.unity", the root is named "Home": the text
            // after the last slash with ".unity" removed.
            var path = SceneInfo.SceneName(scene);
            // Only the builder is registered here; fill runs when the registered builder is
            // invoked, not now.
            SceneManager.RegisterBuilder(path, () =>
                fill(Build.Object(path.Substring(path.LastIndexOf('/') + 1).Replace(".unity", ""), null, typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster))));
        }

        /// <summary>A button with its image and a TMP label child.</summary>
        private static Button MenuButton(string name, Transform parent, string text)
        {
            var button = Build.Object(name, parent, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
            // Menu buttons get a TMP label named Label, which StageSelect reads back through
            // GetComponentInChildren<TMP_Text>.
            Build.Add<TextMeshProUGUI>("Label", button.transform).text = text;
            return button;
        }

        private static T MenuMove<T>(T move, Scenes next = default) where T : MonoBehaviour
        {
            // Every move component gets the Button on its own object, so it must sit on an object
            // that MenuButton built.
            move.Set("_btnContents", move.GetComponent<Button>());
            // The target scene is set only for a ButtonSceneMove; for other components the next
            // argument is ignored.
            return move is ButtonSceneMove ? move.Set("_nextSceneEnum", next) : move;
        }

        /// <summary>
        /// Each call adds a new Contents child; every scene here calls it once.
        /// </summary>
        private static RectTransform MenuContents(GameObject root) => Build.Add<RectTransform>("Contents", root.transform);

        /// <summary>A list item: the clickable frame (named prefix + title or place by ItemName), icon, title, lock.</summary>
        private static T MenuItem<T>(GameObject root, string prefix, bool byTitle = true) where T : ItemBase
        {
            root.AddComponent<RectTransform>();
            var frame = root.AddComponent<Image>();
            var title = Build.Add<TextMeshProUGUI>("Title", root.transform);
            // With byTitle false, ItemName gets a null title and falls back to the item's sibling
            // index.
            root.AddComponent<ItemName>().Set("_prefix", prefix).Set("_title", byTitle ? title : null);
            var item = root.AddComponent<T>()
                .Set("_btnContents", root.AddComponent<Button>())
                .Set("_imgContents", Build.Add<Image>("Icon", root.transform))
                .Set("_txtTitle", title);
            // Only SelectItemBase items get the white base colour, the frame and a Lock object;
            // other item types leave the frame image unwired.
            if (item is SelectItemBase)
            {
                item.Set("_baseColor", Color.white).Set("_contentsFrame", frame)
                    .Set("_contentsRock", Build.Object("Lock", root.transform, typeof(RectTransform)));
            }

            return item;
        }

        /// <summary>A settings switch: toggle, its animator and the setting it shows.</summary>
        private static void MenuSwitch(string name, Transform parent, SettingSwitchToggle.Type type)
        {
            var go = Build.Object(name, parent, typeof(RectTransform), typeof(Toggle), typeof(Animator));
            // The Toggle and Animator come from Build.Object's component list, so SwitchToggle is
            // handed the ones on its own object.
            var toggle = go.AddComponent<SwitchToggle>().Set("_toggle", go.GetComponent<Toggle>()).Set("_animator", go.GetComponent<Animator>());
            // SettingSwitchToggle is added after SwitchToggle, because it is handed that
            // component.
            go.AddComponent<SettingSwitchToggle>().Set("_switchToggle", toggle).Set("_toggleType", type);
        }
    }

    /// <summary>
    /// Host only: names a list item after its title (or its place in the list) so typed commands can
    /// click it by name, as a player picks it by what it shows.
    /// </summary>
    internal class ItemName : MonoBehaviour
    {
        /// <summary>
        /// The text put in front of every name, such as World or Shop.
        /// </summary>
        [SerializeField] private string _prefix;
        /// <summary>
        /// When this is null, the item is named by its place in the list.
        /// </summary>
        [SerializeField] private TMP_Text _title;

        /// <summary>
        /// Runs after the frame's Update calls, so a title filled in during this frame already
        /// shows. With prefix "World" and title "Forest" the object becomes "WorldForest"; with no
        /// title, the third sibling under prefix "Shop" becomes "Shop3".
        /// </summary>
        private void LateUpdate()
        {
            var wanted = _prefix + (_title != null ? _title.text : (transform.GetSiblingIndex() + 1).ToString());
            // The name is assigned only when it differs, so an unchanged item is not renamed every
            // frame.
            if (name != wanted) name = wanted;
        }
    }
}
