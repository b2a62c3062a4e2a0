using System;
using PrimeFramework.DI;
using PrimeFramework.URP.Window;
using UnityEngine;

namespace PrimeFramework.URP.Ui
{
    /// <summary>
    /// The UI manager; windows are opened through its <see cref="ScenePresenter"/>.
    /// </summary>
    public class Ui : BaseManager
    {
        public ScenePresenter ScenePresenter { get; } = new ScenePresenter();
    }

    /// <summary>
    /// Opens windows in the active scene from the prefabs in Resources.
    /// </summary>
    public class ScenePresenter
    {
        /// <summary>
        /// Instantiates the window prefab at path, starts opening it and returns it.
        /// </summary>
        public WindowPresenterBase OpenWindow(string path)
        {
            var prefab = Resources.Load<GameObject>(path);
            if (prefab == null) throw new ArgumentException($"No window prefab at '{path}'.", nameof(path));
            var window = UnityEngine.Object.Instantiate(prefab).GetComponent<WindowPresenterBase>();
            if (window == null) throw new InvalidOperationException($"The prefab at '{path}' holds no window presenter.");
            window.Open();
            return window;
        }
    }
}
