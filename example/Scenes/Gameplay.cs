using System;
using System.Collections.Generic;
using CutTheBalloon.Character;
using CutTheBalloon.Cutting;
using CutTheBalloon.Event;
using CutTheBalloon.Gimmick;
using CutTheBalloon.Hint;
using CutTheBalloon.Rope;
using CutTheBalloon.UI.CustomButton;
using PrimeFramework.Gesture;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    internal static partial class SceneBuilders
    {
        private static readonly Dictionary<string, GameObject> GameplayAssets = new Dictionary<string, GameObject>();

        /// <summary>
        /// The gameplay prefabs, and the slicer's cut results passed to the game's slice event (the
        /// game's copy of the slicer package did this; nothing in its scripts does).
        /// </summary>
        private static void RegisterGameplay()
        {
            Slicer2DController.SliceResultEvent += slices => GameEvent.SliceEvent.Publish(slices);
            GameplayLink();
        }

        /// <summary>The cut controller GameSetting spawns: the slicer taking swipes and the rope cutter.</summary>
        private static void GameplayCutController(GameObject root)
        {
            var spark = GameplaySpark();
            root.AddComponent<Slicer2DController>();
            root.AddComponent<RopeCutter>().CutFx = spark;
        }

        /// <summary>Main's part: the hints (after GameSetting, so the cut controller exists when they start).</summary>
        private static void GameplayMain(GameObject root) => Part<HintBehavior>("HintBehavior", root.transform);

        /// <summary>The header's hint button: its finger, orb price and video icon.</summary>
        private static void GameplayHint(Button hint)
        {
            var orb = Build.Add<TextMeshProUGUI>("OrbPrice", hint.transform);
            orb.text = "1";
            hint.gameObject.AddComponent<ButtonHint>()
                .Set("_fingerNavigate", Build.Object("Finger", hint.transform, typeof(RectTransform)).AddComponent<FingerNavigateForUgui>())
                .Set("_btnHint", hint).Set("_txtOrb", orb).Set("_imgVideo", Build.Add<RawImage>("VideoIcon", hint.transform));
        }

        /// <summary>
        /// The stage's gameplay: a pin and a balloon each roped to the candy (Stage4: a generated rope's point
        /// in their place, Stage5: the pin's rope of breakable links), the dog with its paper splash in place of
        /// the plain character, hint line 1 across the pin's rope and 2 across the balloon's, the stage's gimmick.
        /// </summary>
        private static void GameplayStage(GameObject root)
        {
            var candy = root.transform.Find("Candy");
            var material = new Material(Shader.Find("Sprites/Default"));
            if (root.name == "Stage4")
            {
                // Ties a rope to the candy once it comes within reach of the pin's place.
                var point = new Point { ChainPrefab = GameplayLink(), Material = material };
                Build.Object("RopePoint", root.transform).AddComponent<GenerateRope>().Set("_radius", 3f)
                    .Set("_layerMask", (LayerMask)LayerMask.GetMask("Default")).Set("_targetTag", "CupInObject").Set("_point", point)
                    .transform.position = new Vector3(0f, 9f);
            }
            else
            {
                GameplayRope(Build.Object("Pin", root.transform), new Vector3(0f, 9f), candy, material, root.name == "Stage5" ? GameplayBreakableLink() : GameplayLink());
                var balloon = Build.Object("Balloon", root.transform, typeof(CircleCollider2D), typeof(Rigidbody2D));
                GameplayRope(balloon, new Vector3(4f, 8f), candy, material, GameplayLink());
                balloon.AddComponent<Balloon>().Set("_breakFx", GameplaySpark());
            }

            var dog = root.transform.Find("Dog").gameObject;
            var paper = GameplayAsset("Prefabs/Paper", p => p.AddComponent<SpriteRenderer>());
            dog.AddComponent<Dog>()
                .Set("_faceAnimator", Build.Object("Face", dog.transform, typeof(Animator)).GetComponent<Animator>())
                .Set("_paperSplashPrefab", GameplayAsset("Prefabs/PaperSplash", p => p.AddComponent<PaperSplash>().Set("_paperPrefab", paper)));

            // Hint 2 (across the balloon's rope) is laid first: the hints go by number, not layout order.
            GameplayHintLine(root, 2, new Vector3(1f, 6.6f), new Vector3(4f, 6.6f));
            GameplayHintLine(root, 1, new Vector3(-2f, 7.2f), new Vector3(2f, 7.2f));
            GameplayGimmick(root);
        }

        /// <summary>
        /// Stage2: a dryer blowing while its area is pressed; Stage3: a jerky in the candy's way; Stage6: a tack
        /// that a touch drags; Stage7: a board that a tap cuts.
        /// </summary>
        private static void GameplayGimmick(GameObject root)
        {
            switch (root.name)
            {
                case "Stage2":
                    var dryer = Build.Object("Dryer", root.transform, typeof(BoxCollider2D), typeof(TouchUnit), typeof(AreaEffector2D));
                    dryer.transform.position = new Vector3(-3f, -2f);
                    dryer.GetComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
                    dryer.AddComponent<Dryer>().Set("_touchUnit", dryer.GetComponent<TouchUnit>()).Set("_areaEffector2D", dryer.GetComponent<AreaEffector2D>());
                    break;
                case "Stage3":
                    // At the origin: between the candy and the cup.
                    var jerky = Build.Object("Jerky", root.transform, typeof(CircleCollider2D), typeof(Jerky));
                    jerky.GetComponent<CircleCollider2D>().isTrigger = true;
                    break;
                case "Stage6":
                    var tack = Build.Object("Tack", root.transform, typeof(CircleCollider2D));
                    tack.tag = "tack";
                    tack.transform.position = new Vector3(-3f, 0f);
                    var drag = Build.Add<Drag>("Drag", root.transform);
                    (drag.ForTouchScreen, drag.LayerMask) = (true, LayerMask.GetMask("Default"));
                    break;
                case "Stage7":
                    // The cutter a press spawns: a thin upright blade.
                    var cutter = GameplayAsset("Prefabs/CuttingObject", c =>
                    {
                        var blade = c.AddComponent<PolygonCollider2D>();
                        blade.isTrigger = true;
                        blade.points = new[] { new Vector2(-0.1f, -2f), new Vector2(0.1f, -2f), new Vector2(0.1f, 2f), new Vector2(-0.1f, 2f) };
                        c.AddComponent<CuttingObject>().Set("_polygonCollider2D", blade);
                    });
                    Build.Add<CuttingManager>("CuttingManager", root.transform).Set("_cuttingPrefab", cutter);
                    var board = Build.Object("Board", root.transform, typeof(BoxCollider2D), typeof(Slicer2D));
                    board.tag = "CuttableObject";
                    board.transform.position = new Vector3(0f, -2f);
                    board.GetComponent<BoxCollider2D>().size = new Vector2(8f, 1f);
                    break;
            }
        }

        private static void GameplayHintLine(GameObject root, int number, Vector3 from, Vector3 to)
        {
            var line = Build.Object("HintLine" + number, root.transform).AddComponent<LineRenderer>();
            line.SetPosition(0, from);
            line.SetPosition(1, to);
            line.enabled = false;
            line.gameObject.AddComponent<LineHint>().Set("_hintNumber", number);
        }

        private static void GameplayRope(GameObject holder, Vector3 at, Transform candy, Material material, GameObject link)
        {
            holder.transform.position = at;
            holder.AddComponent<RopeBehavior>().Points = new List<Point> { new Point { ConnectPoint = candy, ChainPrefab = link, Material = material } };
        }

        /// <summary>A rope link: tagged rope2D, cut by a swipe (Slicer2D, CutReceiver, Chain), a hinged body.</summary>
        private static GameObject GameplayLink() => GameplayAsset("Prefabs/RopeLink", GameplayLinkParts);

        /// <summary>The same link, breaking when pulled past its distance or angle.</summary>
        private static GameObject GameplayBreakableLink() => GameplayAsset("Prefabs/Breakable/RopeLink", root =>
        {
            GameplayLinkParts(root);
            root.AddComponent<Breakable>().BreakFx = GameplaySpark();
        });

        private static void GameplayLinkParts(GameObject root)
        {
            root.tag = "rope2D";
            root.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(10, 50), new Rect(0f, 0f, 10f, 50f), new Vector2(0.5f, 0.5f));
            root.AddComponent<BoxCollider2D>().size = new Vector2(0.1f, 0.5f);
            foreach (var type in new[] { typeof(Rigidbody2D), typeof(HingeJoint2D), typeof(Chain), typeof(Slicer2D) }) root.AddComponent(type);
        }

        private static GameObject GameplaySpark() => GameplayAsset("Prefabs/Effects/Spark", root => root.AddComponent<SpriteRenderer>());

        private static GameObject GameplayAsset(string path, Action<GameObject> fill) =>
            GameplayAssets.TryGetValue(path, out var asset) ? asset : GameplayAssets[path] = Build.Prefab(path, fill);
    }
}
