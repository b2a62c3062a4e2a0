using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PrimeFramework.DI
{
    /// <summary>
    /// Holds one bound instance per manager type. The first request builds it from the prefab at
    /// Managers/&lt;TypeName&gt; when there is one, else from a new GameObject, on the boot scene.
    /// </summary>
    public static class Container
    {
        private static readonly Dictionary<Type, BaseManager> Managers = new Dictionary<Type, BaseManager>();

        public static T BindToManager<T>() where T : BaseManager
        {
            if (Managers.TryGetValue(typeof(T), out var bound) && bound != null)
            {
                return (T)bound;
            }

            var prefab = Resources.Load<GameObject>("Managers/" + typeof(T).Name);
            var managerObject = prefab != null ? UnityEngine.Object.Instantiate(prefab) : new GameObject();
            managerObject.name = typeof(T).Name;
            SceneManager.MoveGameObjectToScene(managerObject, SceneManager.GetSceneAt(0));
            var manager = managerObject.GetComponent<T>() ?? managerObject.AddComponent<T>();
            Managers[typeof(T)] = manager;
            manager.Bind();
            return manager;
        }
    }

    public static class DiExtends
    {
        /// <summary>
        /// The bound manager of type T, bound on first use.
        /// </summary>
        public static T GetManager<T>(this object self) where T : BaseManager
        {
            return Container.BindToManager<T>();
        }
    }
}
