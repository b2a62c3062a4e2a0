/*
 * Plays whole stages through the host and checks the game's visible results. Each test starts the
 * host on the data directory and opens a stage with Play. It then publishes cut events and moves
 * the candy with the `move` command, and advances the host clock with Host.Wait. Assertions read
 * the active scene, the saved star score, analytics events, interstitial counts, UI texts and the
 * "[GameSequence]" lines captured from Debug.Logged. The constructor attaches the log handler and
 * Dispose detaches it, so _log holds the lines raised while that test instance is alive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CutTheBalloon.Database;
using CutTheBalloon.Event;
using CutTheBalloon.Scene.Argument;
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
    /// Playing stages, each run from the start through the host; the typed `move` stands in for the
    /// physics, the game's own cut event for the cutter.
    /// </summary>
    public class StageTests : GameTest, IDisposable
    {
        /// <summary>
        /// Every logged text in arrival order, whatever its LogType. Tests filter it by prefix and
        /// also depend on positions (Skip, Last), so the order must not be changed.
        /// </summary>
        private readonly List<string> _log = new List<string>();

        public StageTests()
        {
            Debug.Logged += OnLog;
        }

        private void OnLog(LogType type, string text) => _log.Add(text);

        void IDisposable.Dispose()
        {
            Debug.Logged -= OnLog;
            // An unqualified Dispose() cannot bind to this explicit interface implementation, so
            // this call reaches the class's other Dispose instead of recursing.
            Dispose();
        }

        private static NavigationService Flow => Container.BindToManager<SceneFlow>().NavigationService;
        private static string ActiveScene => SceneManager.GetActiveScene().name;
        private static GameObject Find(string name) => Commands.Live().FirstOrDefault(g => g.name == name);
        private static string Text(string name) => Find(name).GetComponentInChildren<TMP_Text>().text;
        /// <summary>
        /// Yields null when no score is stored for the stage, because ?. stops before .Score
        /// instead of throwing.
        /// </summary>
        private static int? Score(int number) => UserDatabase.Instance.StageRecord.StageData.FindScore(StageOf(number))?.Score;
        /// <summary>
        /// Counts "interstitial" entries from both ad sources together, so the assertions hold
        /// whichever network showed the ad.
        /// </summary>
        private static int Interstitials => GoogleMobileAds.Api.MobileAds.Shown.Concat(AppLovin.Shown).Count(s => s == "interstitial");

        private static void Cut(int times)
        {
            // One published event per slice, so Cut(6) counts as six knife uses.
            for (var i = 0; i < times; i++) GameEvent.Cut.Publish(Unit.Default, true);
        }

        private static void Run(string command, float wait = 0f)
        {
            // Any command output containing "no " fails the test at once. The wait is skipped when
            // it is zero or negative.
            Assert.DoesNotContain("no ", Commands.Run(command));
            if (wait > 0f) Host.Wait(wait);
        }

        /// <summary>The candy drops into the cup; the result screen is up 4 seconds later.</summary>
        private static void Clear(float wait = 4f) => Run("move Candy 0 -6", wait);

        [Fact]
        public void ClearingAStageScoresStarsFromParZoomsAndOpensTheResult()
        {
            Host.Start(DataDir);
            Play(3);
            // Right after Play the sequence must have logged exactly Start and then Gaming.
            Assert.Equal(new[] { "[GameSequence] Start", "[GameSequence] Gaming" }, _log.Where(l => l.StartsWith("[GameSequence]")));
            Cut(6);
            Clear(1.3f);
            // At 1.3 s after the clear the camera has zoomed to size 6 (checked to 2 decimals)
            // while Stage3 is still active. The result scene follows by 1.3 + 2.5 = 3.8 s.
            Assert.Equal(6f, Camera.main.orthographicSize, 2);
            Assert.Equal("Stage3", ActiveScene);
            Host.Wait(2.5f);
            Assert.Equal("Result", ActiveScene);
            // Six cuts on stage 3 earn one star. Replaying with no cuts raises the stored score to
            // 3.
            Assert.Equal(1, Score(3));
            Assert.Contains("Progression:Complete:Level 3", GameAnalyticsSDK.GameAnalytics.Events);

            Play(3);
            Clear();
            Assert.Equal(3, Score(3));
            Play(3);
            Cut(5);
            Clear();
            // Five cuts light only Star1 on the result, but the stored score stays 3, so a worse
            // play does not lower the record.
            Assert.Equal(3, Score(3));
            Assert.Equal(new[] { true, false, false }, new[] { "Star1", "Star2", "Star3" }.Select(s => Find(s).GetComponent<UnityEngine.UI.Toggle>().isOn));
        }

        [Fact]
        public void TwoStarsOfferTheStarCollectScreenWhoseVideoMakesThree()
        {
            Host.Start(DataDir);
            Play(2);
            Cut(3);
            // Three cuts on stage 2 leave Stage2 active at 2 s, because the star-collect screen is
            // shown in place of an immediate result.
            Clear(2f);
            Assert.Equal("Stage2", ActiveScene);
            // Skipping keeps the earned two stars. The second run's VideoAdButton raises the score
            // to 3.
            Run("click SkipButton", 4f);
            Assert.Equal(2, Score(2));

            Play(2);
            Cut(3);
            Clear(2f);
            Run("click VideoAdButton", 4f);
            Assert.Equal("Result", ActiveScene);
            Assert.Equal(3, Score(2));
        }

        [Fact]
        public void FailingReloadsTheStageAfterTheCappedInterstitialAndRetryRestarts()
        {
            Host.Start(DataDir);
            Play(1);
            // Each drop to y -15 fails the stage and reloads Stage1, so PlayCount goes 2, 3, 4. No
            // interstitial shows before the third failure, and exactly one shows after it.
            for (var fail = 1; fail <= 3; fail++)
            {
                Assert.Equal(0, Interstitials);
                Run("move Candy 0 -15", 3f);
                Assert.Equal("Stage1", ActiveScene);
                Assert.Equal(fail + 1, ((StageArgument)Flow.LatestArgument).PlayCount);
            }

            Assert.Equal(1, Interstitials);
            Assert.Equal(3, GameAnalyticsSDK.GameAnalytics.Events.Count(e => e == "Progression:Fail:Level 1"));
            // One Gaming line for the first play plus one for each of the three reloads.
            Assert.Equal(4, _log.Count(l => l == "[GameSequence] Gaming"));

            Run("click RetryButton", 3f);
            // The first 11 sequence lines come from the opening play and the three failures, so
            // Skip(11) leaves only what RetryButton logged.
            Assert.Equal(new[] { "[GameSequence] Restart", "[GameSequence] Start", "[GameSequence] Gaming" },
                _log.Where(l => l.StartsWith("[GameSequence]")).Skip(11));
            Assert.Equal(5, ((StageArgument)Flow.LatestArgument).PlayCount);

            // Retrying from the result must unload the Result scene and leave exactly Boot,
            // Header, Main and Stage1 loaded.
            Clear(8f);
            Run("click RetryButton", 3f);
            Assert.Equal("Stage1", ActiveScene);
            Assert.Equal(new[] { "Boot", "Header", "Main", "Stage1" }, Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name));
            Assert.Equal("[GameSequence] Gaming", _log.Last(l => l.StartsWith("[GameSequence]")));

            // A stage opened without a stage argument restarts by its own path.
            Flow.Navigator.MoveNavigate.NavigateAsyncAsObservable(StageOf(2).StagePath).Subscribe();
            // Navigating by StagePath alone gives the stage no StageArgument. The retry below must
            // still bring it back to Gaming.
            Host.Wait(2f);
            Run("click RetryButton", 3f);
            Assert.Equal("[GameSequence] Gaming", _log.Last(l => l.StartsWith("[GameSequence]")));
        }

        [Fact]
        public void SevenIdleSecondsAfterACutCountDownThenFail()
        {
            Host.Start(DataDir);
            Play(1);
            // The idle timer starts at the cut. At 6.9 s there is no countdown, at 7.1 s it shows
            // "3", and at 9.1 s it shows "1".
            Cut(1);
            Host.Wait(6.9f);
            Assert.Null(Find("TextHUD(Clone)"));
            Host.Wait(0.2f);
            Assert.Equal("3", Text("TextHUD(Clone)"));
            Host.Wait(2f);
            Assert.Equal("1", Text("TextHUD(Clone)"));
            Assert.DoesNotContain("[GameSequence] GameOver", _log);
            Host.Wait(4f);
            // GameOver is logged by 13.1 s, and the last sequence line being Gaming shows the
            // stage has restarted.
            Assert.Contains("[GameSequence] GameOver", _log);
            Assert.Equal("[GameSequence] Gaming", _log.Last(l => l.StartsWith("[GameSequence]")));
        }

        [Fact]
        public void ResultTwinklesRevealsInTurnAndRewardsTheVideo()
        {
            Host.Start(DataDir);
            Play(1);
            // At 3.5 s the result scene is up but FrameCompleted is not. By 5.1 s the stars have
            // twinkled, three Star sounds and Win have played and the frame exists. RetryButton
            // appears only 1.5 s later.
            Clear(3.5f);
            Assert.Equal("Result", ActiveScene);
            Assert.Null(Find("FrameCompleted"));
            Host.Wait(1.6f);
            Assert.Equal(new[] { "Off", "Twinkle" }, Find("Star1").GetComponent<Animator>().Triggers);
            var sounds = Container.BindToManager<Sound>().GetComponents<AudioSource>().SelectMany(s => s.OneShots).Select(c => c.name).ToList();
            Assert.Equal(3, sounds.Count(s => s == "Star"));
            Assert.Contains("Win", sounds);
            Assert.NotNull(Find("FrameCompleted"));
            Assert.Null(Find("RetryButton"));
            Host.Wait(1.5f);
            Assert.NotNull(Find("RetryButton"));

            // The orb count is read before the video so the reward is checked as exactly +1
            // alongside the "Reward" dialog.
            var orbs = UserDatabase.Instance.UserRecord.UserData.Orb;
            Run("click VideoAdButton", 1f);
            Assert.Equal("Reward", Text("DialogWindow(Clone)"));
            Assert.Equal(orbs + 1, UserDatabase.Instance.UserRecord.UserData.Orb);
        }

        [Fact]
        public void NextStageShowsAnInterstitialEveryFifthAndComingSoonAfterTheLastOpenStage()
        {
            Host.Start(DataDir);
            Play(1);
            // Five clears and Next presses move from Stage1 to Stage6. The interstitial count is 0
            // before each press and 1 after the fifth.
            for (var stage = 1; stage <= 5; stage++)
            {
                Assert.Equal(0, Interstitials);
                Clear(8f);
                Run("click NextStageButton", 3f);
                Assert.Equal("Stage" + (stage + 1), ActiveScene);
            }

            Assert.Equal(1, Interstitials);
            // On stages 20 and 30 the Next button reads "Comming Soon!!!" (spelling as shown) and
            // a click logs no press. Commands.Run is called directly so the output itself is
            // checked.
            foreach (var last in new[] { 20, 30 })
            {
                Play(last);
                Clear(8f);
                Assert.Equal("Comming Soon!!!", Text("NextStageButton"));
                Assert.DoesNotContain("NextStageButton pressed", Commands.Run("click NextStageButton"));
            }
        }

        [Fact]
        public void HeaderInAStageShowsItsTitleAndTheSlicesLeft()
        {
            Host.Start(DataDir);
            Play(3);
            // Stage 3 starts with three knives. The count text drops to "×2" within 0.2 s of one
            // cut.
            Assert.Equal("STAGE3", Text("TitleText"));
            Assert.Equal("×3", Text("KnifeCount"));
            Cut(1);
            Host.Wait(0.2f);
            Assert.Equal("×2", Text("KnifeCount"));
        }
    }
}
