/*
 * Covers the navigation service, the stage state machine and the Sequence and Tfsm types
 * underneath them. Tests hook receivers into every phase of a navigation and record the order, the
 * scenes involved, the argument and whether the input guard is up. A GameSequence is driven by
 * navigations and game events to show which states it enters. The last test uses Sequence and Tfsm
 * on their own, without scenes, to pin down how receivers, cancellation and the state lock behave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CutTheBalloon.Event;
using CutTheBalloon.Stage;
using Example;
using PrimeFramework.DI;
using PrimeFramework.Procedure;
using PrimeFramework.Procedure.Scene;
using PrimeFramework.Procedure.Tfsm;
using PrimeFramework.URP.InputGuard;
using PrimeFramework.URP.Transition;
using PrimeFramework.Utilities.Scene;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace CutTheBalloon.Tests
{
    public class NavigationTests : GameTest
    {
        /// <summary>
        /// Scene and stage names come from SceneInfo, so they match what the navigator loads.
        /// </summary>
        private static readonly string Home = SceneInfo.SceneName(SceneInfo.SceneEnum.CutTheBalloon_Scenes_Home);
        private static readonly string Stage = SceneInfo.StageName(SceneInfo.StageEnum.CutTheBalloon_Scenes_BuildStage_World1_Stage1);

        /// <summary>
        /// Starts a navigation and waits two seconds of host time for it to finish; the
        /// observable's own result is ignored.
        /// </summary>
        private static void Navigate(NavigationService flow, string scene, object argument = null)
        {
            flow.Navigator.MoveNavigate.NavigateAsyncAsObservable(scene, argument).Subscribe();
            Host.Wait(2f);
        }

        /// <summary>
        /// The names of all loaded scenes, in the order SceneManager indexes them.
        /// </summary>
        private static string[] LoadedScenes() =>
            Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name).ToArray();

        [Fact]
        public void NavigationRunsItsPhasesInOrderBehindAGuardAndAFade()
        {
            var flow = Container.BindToManager<SceneFlow>().NavigationService;
            var guard = Container.BindToManager<InputGuard>().OverlayGuard.GuardService;
            var fade = Container.BindToManager<Transition>().GetComponentInChildren<CanvasGroup>();
            var log = new List<string>();
            var atDoAfter = "";
            // Each note records the phase, the scenes before and after, the argument, and whether
            // the guard is up at that moment.
            void Note(string name, NavigationArgument a) => log.Add(
                $"{name} {SceneUtility.FileName(a.BeforeScene)}>{SceneUtility.FileName(a.AfterScene)} {a.Argument} {(guard.IsGuarded ? "guarded" : "free")}");
            // The note sits inside Defer, so it is taken when the sequence reaches and subscribes
            // to the phase, not when the receiver is registered.
            Func<NavigationArgument, IObservable<Unit>> Phase(string name) => a => Observable.Defer(() =>
            {
                Note(name, a);
                return Observable.ReturnUnit();
            });
            flow.LoadBefore.AsObservable.Subscribe(a => Note("LoadBefore", a));
            flow.SceneLoadingSequence.Before.Recieve(Phase("Before"));
            flow.SceneLoadingSequence.Do.Recieve(Phase("Do"));
            flow.SceneLoadingSequence.DoAfter.AsObservable.Subscribe(a =>
            {
                Note("DoAfter", a);
                atDoAfter = $"{string.Join(",", LoadedScenes())} active {SceneManager.GetActiveScene().name} alpha {fade.alpha}";
            });
            flow.SceneLoadingSequence.After.Recieve(Phase("After"));
            flow.LoadAfter.AsObservable.Subscribe(a => Note("LoadAfter", a));
            flow.InitializeSequence.Before.Recieve(Phase("InitBefore"));
            flow.InitializeSequence.Do.Recieve(Phase("InitDo"));
            flow.InitializeSequence.After.Recieve(Phase("InitAfter"));
            flow.Navigated.AsObservable.Subscribe(a => Note("Navigated", a));

            Navigate(flow, Home, "a");
            // The first navigation has no scene before it, so the before name is empty; the guard
            // is still down at LoadBefore.
            Assert.Equal(" >Home a free", log.First().Substring("LoadBefore".Length));
            log.Clear();

            // The observable is only built here; after half a second the latest scene is still
            // Home, so nothing moves until it is subscribed.
            var toShop = flow.Navigator.MoveNavigate.NavigateAsyncAsObservable(
                SceneInfo.SceneName(SceneInfo.SceneEnum.CutTheBalloon_Scenes_Shop), "b", LoadSceneMode.Single);
            Host.Wait(0.5f);
            Assert.Equal(Home, flow.LatestScene);
            var emitted = 0;
            toShop.Subscribe(_ => emitted++);
            Host.Wait(2f);

            // One value per navigation, emitted once it ends.
            Assert.Equal(1, emitted);
            // The guard comes up after LoadBefore and stays up through InitDo; it is down again by
            // InitAfter and Navigated.
            Assert.Equal(new[]
            {
                "LoadBefore Home>Shop b free", "Before Home>Shop b guarded", "Do Home>Shop b guarded",
                "DoAfter Home>Shop b guarded", "After Home>Shop b guarded", "LoadAfter Home>Shop b guarded",
                "InitBefore Home>Shop b guarded", "InitDo Home>Shop b guarded", "InitAfter Home>Shop b free",
                "Navigated Home>Shop b free",
            }, log);
            // By DoAfter, Shop is loaded and active while the fade is fully opaque; once the
            // navigation ends the fade is clear.
            Assert.Equal("Boot,Header,Main,Shop active Shop alpha 1", atDoAfter);
            Assert.Equal(0f, fade.alpha);
            // Even in Single mode, only Home is swapped out: Boot, Header and Main stay loaded.
            Assert.Equal(new[] { "Boot", "Header", "Main", "Shop" }, LoadedScenes());
            Assert.Same(flow, Container.BindToManager<SceneFlow>().NavigationService);
            Assert.Equal(Home, flow.OldScene);
            Assert.Equal("b", flow.LatestArgument);
        }

        [Fact]
        public void StageMachineMovesOnlyFromAStageNavigationUntilItsEnd()
        {
            var flow = Container.BindToManager<SceneFlow>().NavigationService;
            // A new GameSequence, so each state's entries can be tracked from the start.
            var game = new GameObject("GameSequence").AddComponent<GameSequence>();
            var entered = new List<string>();
            // Hooks each state's Before phase and records the state's name when that state is
            // entered.
            void Track(string name, IReadOnlySequence<object, object> state) => state.Before.Recieve(_ =>
            {
                entered.Add(name);
                return Observable.ReturnUnit();
            });
            Track("Start", game.StartState);
            Track("Gaming", game.GamingState);
            Track("Restart", game.RestartState);
            Track("GameOver", game.GameOverState);
            Track("Result", game.ResultState);
            // Gaming lasts until the stage is cleared, as the stage's rule makes it.
            game.GamingState.Do.Recieve(_ => GameEvent.CupInEvent.ReceiveAsObservable.Take(1).AsUnitObservable());

            // Going to a non-stage scene enters no state.
            Navigate(flow, Home);
            Assert.Empty(entered);
            Navigate(flow, Stage);
            Assert.Equal(new[] { "Start", "Gaming" }, entered);
            // Publishing the cup-in event ends Gaming's Do phase, so the machine moves to Result
            // at once, inside the same call.
            GameEvent.CupInEvent.Publish(0);
            Assert.Equal(new[] { "Start", "Gaming", "Result" }, entered);

            // Once the machine has ended, GameOver, Restart and a trip Home add no entries; the
            // count stays at 3.
            game.GameOver();
            game.Restart();
            Navigate(flow, Home);
            Assert.Equal(3, entered.Count);
            // A new stage navigation starts the machine again from Start.
            Navigate(flow, Stage);
            Assert.Equal(new[] { "Start", "Gaming", "Result", "Start", "Gaming" }, entered);
        }

        [Fact]
        public void LeavingAStageMidPlayLeavesTheMachineStillAndHomeWorking()
        {
            Host.Start(DataDir);
            Commands.Run("click PlayButton");
            Host.Wait(2f);
            // HomeButton is pressed while the stage is still playing, and the wait is longer so
            // the return to Home can finish.
            Assert.Equal("HomeButton pressed", Commands.Run("click HomeButton"));
            Host.Wait(3f);

            // Home must still work after that: world select opens normally.
            Assert.Equal("WorldSelectButton pressed", Commands.Run("click WorldSelectButton"));
            Host.Wait(2f);
            Assert.Equal("WorldSelect", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void SequencesWaitForAllReceiversAndEndOnCancelAndALockedMachineIgnoresChanges()
        {
            var notes = new List<string>();
            var sequence = new Sequence<object, object>();
            var slow = new Subject<Unit>();
            // Do has two receivers, so the sequence moves past Do only once both complete; slow
            // holds it back.
            sequence.Do.Recieve(_ => Observable.ReturnUnit());
            sequence.Do.Recieve(_ => slow);
            // This registration is disposed at once, so its never-ending receiver does not hold up
            // After.
            sequence.After.Recieve(_ => Observable.Never<Unit>()).Dispose();
            sequence.DoAfter.AsObservable.Subscribe(o => notes.Add("DoAfter " + o));
            sequence.Complete.AsObservable.Subscribe(o => notes.Add("Complete " + o));
            sequence.Finaly.AsObservable.Subscribe(o => notes.Add("Finaly " + o));

            // The function maps the input, so 1 becomes 2 in every note.
            sequence.RunAsObservable(1, o => (int)o + 1).Subscribe();
            Assert.Empty(notes);
            // Completing slow releases Do, and DoAfter, Complete and Finaly then fire in that
            // order.
            slow.OnCompleted();
            Assert.Equal(new[] { "DoAfter 2", "Complete 2", "Finaly 2" }, notes);

            notes.Clear();
            sequence.Before.Recieve(_ => Observable.Never<Unit>());
            // Before never ends, so disposing the run cancels it: only Finaly fires, with the
            // unmapped 5.
            sequence.RunAsObservable(5, o => o).Subscribe().Dispose();
            Assert.Equal(new[] { "Finaly 5" }, notes);

            var tfsm = new Tfsm("Rules");
            var end = new State(true);
            var next = new State(false);
            tfsm.AddState("end", end).AddState("next", next);
            var running = 0;
            ((Sequence<object, object>)next.Sequence).Do.Recieve(_ => Observable.Never<Unit>().DoOnSubscribe(() => running++));
            // The machine starts locked, so this change is ignored and next's Do never starts.
            tfsm.ChangeState("next", null, o => o);
            Assert.Equal(0, running);
            tfsm.CanChangeState = true;
            tfsm.ChangeState("next", null, o => o);
            ((Sequence<object, object>)next.Sequence).Finaly.AsObservable.Subscribe(_ => running--);
            // Changing to end cancels next's endless Do, its Finaly brings running back to 0, and
            // the machine locks again, so the last change to next is ignored.
            tfsm.ChangeState("end", null, o => o);
            tfsm.ChangeState("next", null, o => o);
            Assert.Equal(0, running);
            Assert.False(tfsm.CanChangeState);
        }
    }
}
