/*
 * Runs scene navigations as a chain of phases and records where each one came from and went to. A
 * navigation builds one NavigationArgument, raises LoadBefore, and runs the loading sequence,
 * whose Do step is LoadAsObservable. It then raises LoadAfter, runs the initialize sequence and
 * raises Navigated, so every listener gets the same argument. Navigator and MoveNavigate are the
 * public way in and only forward to NavigationService. The service keeps the scenes its
 * navigations loaded, so that a Single navigation can unload them before loading the next.
 */
using System;
using System.Collections.Generic;
using PrimeFramework.DI;
using UniRx;
using UnityEngine.SceneManagement;
using UScene = UnityEngine.SceneManagement.Scene;

namespace PrimeFramework.Procedure.Scene
{
    public interface INavigationArgumentScene
    {
        /// <summary>The path of the scene navigated from (null for the first navigation).</summary>
        string BeforeScene { get; }
        /// <summary>The path of the scene navigated to.</summary>
        string AfterScene { get; }
    }

    public interface INavigationArgumentObject
    {
        /// <summary>The argument the navigation was given.</summary>
        object Argument { get; }
    }

    /// <summary>
    /// What every phase and notice of a navigation receives.
    /// </summary>
    public class NavigationArgument : INavigationArgumentScene, INavigationArgumentObject
    {
        public NavigationArgument(string beforeScene, string afterScene, object argument, LoadSceneMode mode)
        {
            BeforeScene = beforeScene;
            AfterScene = afterScene;
            Argument = argument;
            Mode = mode;
        }

        public string BeforeScene { get; }
        public string AfterScene { get; }
        public object Argument { get; }
        /// <summary>
        /// The scene itself is always loaded additively; Mode only decides whether scenes from
        /// earlier navigations are unloaded first.
        /// </summary>
        public LoadSceneMode Mode { get; }
    }

    /// <summary>
    /// The manager that moves between scenes.
    /// </summary>
    public class SceneFlow : BaseManager
    {
        public NavigationService NavigationService { get; } = new NavigationService();
    }

    /// <summary>
    /// Navigations and their phases: LoadBefore, SceneLoadingSequence (its Do loads the scene),
    /// LoadAfter, InitializeSequence, Navigated.
    /// </summary>
    public class NavigationService
    {
        private readonly Sequence<NavigationArgument, NavigationArgument> _loading = new Sequence<NavigationArgument, NavigationArgument>();
        private readonly Sequence<NavigationArgument, NavigationArgument> _initialize = new Sequence<NavigationArgument, NavigationArgument>();
        /// <summary>
        /// Scenes loaded by this service's navigations, the only ones a Single navigation unloads.
        /// </summary>
        private readonly List<UScene> _loaded = new List<UScene>();

        public NavigationService()
        {
            Navigator = new Navigator(new MoveNavigate(this));
            // The loading sequence's Do step is LoadAsObservable, which is what makes a navigation
            // load its scene.
            _loading.Do.Recieve(LoadAsObservable);
        }

        public Navigator Navigator { get; }
        public string LatestScene { get; private set; }
        public object LatestArgument { get; private set; }
        /// <summary>
        /// The scene before LatestScene: null until a second navigation starts.
        /// </summary>
        public string OldScene { get; private set; }
        public Notice<NavigationArgument> LoadBefore { get; } = new Notice<NavigationArgument>();
        public Notice<NavigationArgument> LoadAfter { get; } = new Notice<NavigationArgument>();
        public Notice<NavigationArgument> Navigated { get; } = new Notice<NavigationArgument>();
        public IReadOnlySequence<NavigationArgument, NavigationArgument> SceneLoadingSequence => _loading;
        public IReadOnlySequence<NavigationArgument, NavigationArgument> InitializeSequence => _initialize;

        /// <summary>
        /// Deferred, so nothing happens until subscription, and each subscription starts a fresh
        /// navigation from the values current at that time.
        /// </summary>
        internal IObservable<Unit> NavigateAsObservable(string scene, object argument, LoadSceneMode mode) => Observable.Defer(() =>
        {
            // The argument is built before LatestScene changes, so its BeforeScene is the previous
            // navigation's target, or null for the first one.
            var navigation = new NavigationArgument(LatestScene, scene, argument, mode);
            // The Latest fields change when a navigation starts, not when it ends, so code reading
            // them during the phases already sees the new scene.
            OldScene = LatestScene;
            LatestScene = scene;
            LatestArgument = argument;
            LoadBefore.Raise(navigation);
            // Each phase waits for the one before it to emit. LoadAfter follows loading, the
            // initialize sequence runs on each loading emission, and Navigated follows it.
            return _loading.RunAsObservable(navigation, a => a)
                .Do(_ => LoadAfter.Raise(navigation))
                .SelectMany(_ => _initialize.RunAsObservable(navigation, a => a))
                .Do(_ => Navigated.Raise(navigation));
        });

        /// <summary>
        /// Loads the scene beside the boot, Header and Main scenes and makes it active; Single
        /// first unloads the scenes earlier navigations loaded.
        /// </summary>
        private IObservable<Unit> LoadAsObservable(NavigationArgument navigation)
        {
            // Only scenes in _loaded are unloaded, so scenes loaded by other means stay.
            if (navigation.Mode == LoadSceneMode.Single)
            {
                foreach (var loaded in _loaded)
                {
                    // Scenes already unloaded elsewhere are skipped.
                    if (loaded.isLoaded) SceneManager.UnloadScene(loaded);
                }

                _loaded.Clear();
            }

            // Always additive; the unloading above is what gives Single its effect.
            return SceneManager.LoadSceneAsync(navigation.AfterScene, LoadSceneMode.Additive).AsObservable()
                .Do(_ =>
                {
                    // The search runs from the highest scene index down and takes the first match.
                    for (var i = SceneManager.sceneCount - 1; i >= 0; i--)
                    {
                        var scene = SceneManager.GetSceneAt(i);
                        // A scene matches by either path or name, so AfterScene may be given as
                        // either.
                        if (scene.path != navigation.AfterScene && scene.name != navigation.AfterScene) continue;
                        // Entries for scenes unloaded since are dropped before the new scene is
                        // added.
                        _loaded.RemoveAll(s => !s.isLoaded);
                        _loaded.Add(scene);
                        // Making it active means objects created afterwards go into this scene.
                        SceneManager.SetActiveScene(scene);
                        break;
                    }
                })
                .AsUnitObservable();
        }
    }

    public class Navigator
    {
        internal Navigator(MoveNavigate moveNavigate)
        {
            MoveNavigate = moveNavigate;
        }

        public MoveNavigate MoveNavigate { get; }
    }

    public class MoveNavigate
    {
        private readonly NavigationService _service;

        internal MoveNavigate(NavigationService service)
        {
            _service = service;
        }

        /// <summary>
        /// Cold: each subscription navigates to the scene (a path), then emits once and completes.
        /// </summary>
        public IObservable<Unit> NavigateAsyncAsObservable(string scene, object argument = null, LoadSceneMode mode = LoadSceneMode.Additive) =>
            _service.NavigateAsObservable(scene, argument, mode);
    }
}
