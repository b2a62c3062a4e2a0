/*
 * Plays the game through the host: Host.Start loads the save folder, Commands.Run types clicks,
 * taps, swipes and moves at screen points, Input.SetMouse gives raw presses, and Host.Wait moves
 * game time forward. Objects are found by name among Commands.Live(), sounds are read as the clip
 * names played one-shot on the Sound manager's sources, and gimmicks added by a test get their
 * private fields by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CutTheBalloon.Database;
using CutTheBalloon.Edit;
using CutTheBalloon.Event;
using CutTheBalloon.Rope;
using CutTheBalloon.Scene.Argument;
using CutTheBalloon.Util;
using Example;
using PrimeFramework.Audio;
using PrimeFramework.DI;
using PrimeFramework.Procedure.Scene;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace CutTheBalloon.Tests
{
    /// <summary>
    /// Gameplay on the host's stage: pin (0,9) and balloon (4,8) roped to the candy (0,5), hint lines across both ropes;
    /// stages 2 to 7 add one gimmick each.
    /// </summary>
    public class GameplayTests : GameTest
    {
        /// <summary>
        /// Gives null when no live object has exactly that name; callers test the result as a bool
        /// through UnityEngine.Object's conversion.
        /// </summary>
        private static GameObject Find(string name) => Commands.Live().FirstOrDefault(g => g.name == name);
        /// <summary>
        /// Kept in Commands.Live() order; the tests index into it and take the first eight as the
        /// pin's rope, so they rely on that order.
        /// </summary>
        private static GameObject[] Links => Commands.Live().Where(g => g.name.StartsWith("RopeLink")).ToArray();
        private static string Knives => Find("KnifeCount").GetComponent<TMP_Text>().text;
        private static List<string> Sounds => Container.BindToManager<Sound>().GetComponents<AudioSource>().SelectMany(s => s.OneShots).Select(c => c.name).ToList();

        private static Vector3 ScreenAt(float x, float y) => Camera.main.WorldToScreenPoint(new Vector3(x, y));

        /// <summary>A world point as the screen point of the typed commands.</summary>
        private static string At(float x, float y) => FormattableString.Invariant($"{ScreenAt(x, y).x} {ScreenAt(x, y).y}");

        /// <summary>From the start into stage 1.</summary>
        private void PlayStage1()
        {
            Host.Start(DataDir);
            Run("click PlayButton", 2f);
        }

        private static void Run(string command, float wait = 0f)
        {
            // Any reply containing "no " counts as a failed command and fails the test before time
            // moves on.
            Assert.DoesNotContain("no ", Commands.Run(command));
            Host.Wait(wait);
        }

        /// <summary>Presses or releases at a world point for a frame.</summary>
        private static void Hold(float x, float y, bool down)
        {
            Input.SetMouse(ScreenAt(x, y), down);
            Host.Wait(0f);
        }

        private static GameObject Lay(string name, float x, float y, params Type[] types) =>
            new GameObject(name, types) { transform = { position = new Vector3(x, y) } };

        /// <summary>A gimmick on go, its serialized fields set as the inspector would.</summary>
        private static T Gimmick<T>(GameObject go, params (string, object)[] fields) where T : Component
        {
            var gimmick = go.AddComponent<T>();
            // GetField with NonPublic finds only fields declared on T itself, and a wrong name
            // gives null, so SetValue then throws.
            foreach (var (field, value) in fields)
                typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(gimmick, value);
            return gimmick;
        }

        /// <summary>
        /// A swipe along y 6.7 from x -1 to 3 crosses both ropes: the cut links sit at x 0 and 2.2,
        /// both cuts together cost one knife, and the pin's rope, cut once, is drawn as two lines
        /// of 4 points.
        /// </summary>
        [Fact]
        public void ASwipeCutsEachLinkOnceAndCountsOneCutATenthOfASecond()
        {
            PlayStage1();
            var cut = new List<GameObject>();
            GameEvent.RopeCut.ReceiveAsObservable.Subscribe(a => cut.Add(a.Value));
            Assert.Equal("×1", Knives);
            Run($"swipe {At(-1f, 6.7f)} {At(3f, 6.7f)}", 0.5f);
            Assert.Equal(new[] { 0f, 2.2f }, cut.Select(l => (float)Math.Round(l.transform.position.x, 1)));
            Assert.Equal("×0", Knives);
            Assert.Equal(2, Sounds.Count(s => s == "Cut"));
            Assert.All(cut, l => Assert.False(l.GetComponent<HingeJoint2D>().enabled || l.GetComponent<Renderer>().enabled));
            var pin = cut[0].transform.parent.GetComponent<UseLineRenderer>();
            Assert.Equal(new[] { 4, 4 }, pin.Lines.Select(l => l.positionCount));

            // Crossing the same place again cuts nothing; a swipe higher, at y 7.7, cuts one more
            // pin link, taking the knives to -1 and the pin's line to three pieces.
            Run($"swipe {At(-1f, 6.7f)} {At(1f, 6.7f)}", 0.5f);
            Assert.Equal(2, cut.Count);
            Run($"swipe {At(-1f, 7.7f)} {At(1f, 7.7f)}", 0.5f);
            Assert.Equal((3, "×-1", 3), (cut.Count, Knives, pin.Lines.Count));
        }

        [Fact]
        public void PressingAndReleasingOnABalloonPopsItWithItsRope()
        {
            PlayStage1();
            // 18 links in all; popping the balloon must leave 8, so its rope's links go with it.
            Assert.Equal(18, Links.Length);
            // A tap a unit left of the balloon at (4, 8) must not pop it; one just beside its
            // centre does, and it costs the last knife.
            Run($"tap {At(3f, 8f)}", 0.2f);
            Assert.NotNull(Find("Balloon"));
            Run($"tap {At(4.2f, 8.2f)}");
            Assert.True(Find("Spark(Clone)") && !Find("Balloon"));
            Assert.Equal((8, "×0"), (Links.Length, Knives));
            Assert.Contains("ChainBreake", Sounds);
        }

        [Fact]
        public void CupInMakesTheDogCheerAndClearsTheStage()
        {
            PlayStage1();
            // Dropping the candy 6 units lands it in the cup; after the first recorded sound, only
            // Goal may follow.
            Run("move Candy 0 -6", 0.5f);
            Assert.Equal(new[] { "Goal" }, Sounds.Skip(1));
            Assert.Equal(new[] { "Idle", "Smile" }, Find("Face").GetComponent<Animator>().Triggers);
            // Each paper's start height is kept so the rise can be checked after 0.45 seconds,
            // when Bow must also have played.
            var papers = Commands.Live().Where(g => g.name == "Paper(Clone)").Select(p => (p.transform, p.transform.position.y)).ToList();
            Assert.Equal(15, papers.Count);
            Host.Wait(0.45f);
            Assert.Equal(new[] { "Goal", "Bow" }, Sounds.Skip(1));
            Assert.All(papers, p => Assert.True(p.transform.position.y > p.y));
            Host.Wait(0.1f);
            // At 0.55 seconds no PaperSplash is present, and 4 seconds later the Result scene must
            // be active.
            Assert.Null(Find("PaperSplash(Clone)"));
            Host.Wait(4f);
            Assert.Equal("Result", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void AHintSpendsAnOrbAndLeadsTheCutsLineByLineInNumberOrder()
        {
            PlayStage1();
            // The hint spends the only orb, so afterwards no orb can be used.
            Run("click HintButton", 2f);
            Assert.False(UserDatabase.Instance.UserRecord.UserData.CanUseOrb);
            LineRenderer Line(int number) => Find("HintLine" + number).GetComponent<LineRenderer>();
            var finger = Find("FingerNavigate").transform;
            Assert.Equal((true, false), (Line(1).enabled, Line(2).enabled));
            var x = finger.position.x;
            var anywhere = $"swipe {At(-5f, -9f)} {At(-4f, -9f)}"; // the slicer takes the hint's ends
            // The finger runs along the first hint line at height 7.2, moving right but staying
            // left of x 2.
            Host.Wait(0.2f);
            Assert.Equal(7.2f, finger.position.y, 3);
            Assert.InRange(finger.position.x, x + 0.01f, 2f);

            // Though far from the ropes, this swipe must cut Links[3]; the first line goes out,
            // the second lights and the finger moves to 6.6, and after the next swipe both lines
            // and the finger are hidden.
            Run(anywhere, 0.3f);
            Assert.False(Links[3].GetComponent<HingeJoint2D>().enabled);
            Assert.Equal((false, true), (Line(1).enabled, Line(2).enabled));
            Assert.Equal(6.6f, finger.position.y, 3);
            Run(anywhere, 0.3f);
            Assert.Equal((false, false, false), (Line(1).enabled, Line(2).enabled, finger.GetComponent<SpriteRenderer>().enabled));
        }

        [Fact]
        public void WithoutOrbsAHintPlaysAVideoAndTheFingerPulsesFromPlay4OrOnStage1_3()
        {
            Host.Start(DataDir);
            // Spends the starting orb before play, so the hint later has to play a video.
            UserDatabase.Instance.UserRecord.OrbUpdateAsObservable(-1).Subscribe();
            Run("click PlayButton", 2f);
            var finger = Find("Finger");
            bool Pulses() => finger.GetComponent<UnityEngine.UI.Image>().enabled;
            Assert.False(Pulses());
            // Three drops off the bottom, 3 seconds each, fail stage 1; the pulse is expected from
            // the fourth play.
            for (var fail = 1; fail <= 3; fail++) Run("move Candy 0 -15", 3f);
            Assert.True(Pulses());

            // Going straight to StageOf(3) must show the pulse at once, and its scale changing
            // over 0.3 seconds shows it is animated.
            Container.BindToManager<SceneFlow>().NavigationService.Navigator.MoveNavigate.NavigateAsyncAsObservable(StageOf(3).StagePath, new StageArgument(StageOf(3), false)).Subscribe();
            Host.Wait(2f);
            Assert.True(Pulses());
            var scale = finger.transform.localScale.x;
            Host.Wait(0.3f);
            Assert.NotEqual(scale, finger.transform.localScale.x);
            Assert.True(Find("VideoIcon").activeSelf);
            // With no orb, the hint button must record a rewarded ad in AppLovin's or MobileAds'
            // Shown list, then show the first hint line and stop the pulse.
            Run("click HintButton", 5f);
            Assert.Contains("rewarded", AppLovin.Shown.Concat(GoogleMobileAds.Api.MobileAds.Shown));
            Assert.True(Find("HintLine1").GetComponent<LineRenderer>().enabled);
            Assert.False(Pulses());
        }

        [Fact]
        public void Stage2sDryerBlowsWhilePressedStage3sJerkyGoesOnTheCandyAndStage6sTackFollowsASwipe()
        {
            Host.Start(DataDir);
            Play(2);
            var wind = Find("Dryer").GetComponent<AreaEffector2D>();
            Assert.False(wind.enabled);
            // A press at (-1, -2) leaves the wind off; a press begun at (-3, -2) and held while
            // moved to (0, 0) turns it on, and release turns it off.
            Hold(-1f, -2f, true);
            Assert.False(wind.enabled);
            Hold(-1f, -2f, false);
            Hold(-3f, -2f, true);
            Hold(0f, 0f, true);
            Assert.True(wind.enabled);
            Hold(0f, 0f, false);
            Assert.False(wind.enabled);

            Play(3);
            // At (0, 1.5) the jerky is still there; moving the candy to (0.5, 0.8) must take it
            // away.
            Run("move Candy 0 1.5");
            Assert.NotNull(Find("Jerky"));
            Run("move Candy 0.5 0.8");
            Assert.Null(Find("Jerky"));

            // A swipe from the tack takes it along; one that starts off it leaves it.
            Play(6);
            var tack = Find("Tack").transform;
            Run($"swipe {At(-3f, 0f)} {At(-2f, -4f)}");
            Assert.Equal(0f, Vector3.Distance(new Vector3(-2f, -4f, -1f), tack.position), 3);
            Run($"swipe {At(0f, -4f)} {At(2f, -2f)}");
            Assert.Equal(0f, Vector3.Distance(new Vector3(-2f, -4f, -1f), tack.position), 3);
        }

        [Fact]
        public void Stage5sLinksBreakPastTheirDistanceOrAngleButNotInTheirFirstSecond()
        {
            Host.Start(DataDir);
            // With no wait, the loop steps one frame at a time until RopeLink 7 exists, so the
            // rope is whole before a link is moved.
            Play(5, 0f);
            while (!Find("RopeLink 7")) Host.Wait(Host.FrameTime);
            var pin = Links.Take(8).ToArray();
            // Link 3 is dragged out and held 0.9 seconds, inside the first second, so no joint may
            // break yet; at 1.1 seconds link 6 is turned 40 degrees.
            Run("move RopeLink 3 1.5 7.25", 0.9f);
            Assert.All(pin, l => Assert.True(l.GetComponent<Joint2D>().enabled));
            Host.Wait(0.2f);
            pin[6].transform.rotation = Quaternion.Euler(0f, 0f, 40f);
            Host.Wait(0.1f);

            // The stretch at link 3 and the turn of link 6 each break two links; a broken link's
            // collider turns trigger and its renderer goes off, and the pin's line splits into
            // five runs of 3, 1, 2, 1 and 1 points.
            Assert.Equal(new[] { true, true, true, false, false, true, false, false }, pin.Select(l => l.GetComponent<HingeJoint2D>().enabled));
            Assert.True(pin[3].GetComponent<Collider2D>().isTrigger && !pin[6].GetComponent<Renderer>().enabled);
            Assert.All(Links.Skip(8), l => Assert.True(l.GetComponent<HingeJoint2D>().enabled));
            Assert.Equal(4, Sounds.Count(s => s == "ChainBreake"));
            Assert.Equal(new[] { 3, 1, 2, 1, 1 }, pin[0].transform.parent.GetComponent<UseLineRenderer>().Lines.Select(l => l.positionCount));
        }

        [Fact]
        public void Stage4TiesARopeToTheCandyInReachOfTheTopTaggedBodyPastNoWall()
        {
            Host.Start(DataDir);
            Play(4);
            var tied = Find("RopePoint").GetComponent<GenerateRope>();
            Assert.Empty(Links);

            // A wall parts a second point from the candy; a tagged bit of it (not it) is in a third's reach.
            var wall = Lay("Wall", 1.5f, 5f, typeof(BoxCollider2D));
            var link = Resources.Load<GameObject>("Prefabs/RopeLink");
            Point walled = new Point { ChainPrefab = link }, reach = new Point { ChainPrefab = link };
            // _layerMask ~0 takes every layer; with _checkWall set, the wall at (1.5, 5) must keep
            // this point from tying until the wall is destroyed.
            var rope = Gimmick<GenerateRope>(Lay("Walled", 3f, 5f), ("_radius", 3.5f), ("_layerMask", (LayerMask)~0), ("_checkWall", true), ("_point", walled));
            Lay("Bit", -8f / 3f, 1f, typeof(CircleCollider2D)).transform.SetParent(Find("Candy").transform, true);
            Find("Bit").tag = "CupInObject";
            // The bit lies on the way from the third to the candy: it is no wall.
            Gimmick<GenerateRope>(Lay("Reach", -4f, -1f), ("_radius", 2.5f), ("_layerMask", (LayerMask)~0), ("_checkWall", true), ("_point", reach));
            // The bit at (-8/3, 1) is about 2.40 from Reach at (-4, -1) (dx 1.33, dy 2), inside
            // its radius of 2.5, so Reach ties to the candy, the bit's parent.
            Host.Wait(0.2f);
            Assert.Empty(rope.ChainHolder);
            Assert.Equal("Candy", reach.ConnectPoint.name);
            UnityEngine.Object.Destroy(wall);
            Host.Wait(0.1f);
            Assert.Equal("Candy", walled.ConnectPoint.name);
            Assert.Single(rope.ChainHolder);
            Assert.Empty(tied.ChainHolder);

            // The stage's own RopePoint has no rope yet; once the candy is lifted to (0, 6.5) it
            // must have one, whose third link the swipe at y 7.6 cuts.
            Run("move Candy 0 6.5", 0.1f);
            var cut = new List<GameObject>();
            GameEvent.RopeCut.ReceiveAsObservable.Subscribe(a => cut.Add(a.Value));
            Run($"swipe {At(-2f, 7.6f)} {At(2f, 7.6f)}", 0.2f);
            Assert.Equal(tied.ChainHolder.Single().ChainList[2].gameObject, cut.Single());
        }

        [Fact]
        public void Stage7sBoardIsCutByATapAndKeepsOnlyThePiecesOutsideTheCuttersPentagon()
        {
            Host.Start(DataDir);
            Play(7);
            double[] Boards() => Slicer2D.GetList().Where(s => s.name == "Board").Select(s => Math.Round(s.GetPolygon().GetArea(), 3)).OrderBy(a => a).ToArray();
            // A tap at (0, -2) halves the board into two pieces of 3.9; a tap at (-3.5, -2) leaves
            // one piece at 3.3, so the part inside the cutter is dropped.
            Run($"tap {At(0f, -2f)}", 0.1f);
            Assert.Equal(new[] { 3.9, 3.9 }, Boards());
            Run($"tap {At(-3.5f, -2f)}", 0.1f);
            Assert.Equal(new[] { 3.3, 3.9 }, Boards());
            Assert.Equal(18, Slicer2D.GetList().Count(s => s.name.StartsWith("RopeLink")));
        }

        [Fact]
        public void AStageScreenshotIsSavedAsAPngAndReadBackOrElseTheIconIsUsed()
        {
            PlayStage1();
            Texture2D saved = null;
            // The capture must be 639 by 886 and be written to the save folder as 1.png.
            Screenshot.SaveScreenshotAsObservable(StageOf(1), true).Subscribe(t => saved = t);
            Host.Wait(0.1f);
            Assert.Equal((639, 886), (saved.width, saved.height));
            Assert.True(File.Exists(Path.Combine(DataDir, "1.png")));
            Sprite shot = null, icon = null;
            Screenshot.LoadScreenshotAsObservable(StageOf(1)).Subscribe(s => shot = s);
            // Stage 2 has no saved shot, so its load must give a sprite on the very texture
            // Resources.Load returns for its icon.
            Screenshot.LoadScreenshotAsObservable(StageOf(2)).Subscribe(s => icon = s);
            Host.Wait(0.1f);
            Assert.Equal((639f, 886f), (shot.rect.width, shot.rect.height));
            Assert.Same(Resources.Load<Sprite>(StageOf(2).IconPath).texture, icon.texture);
        }
    }
}
