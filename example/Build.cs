using System;
using System.Reflection;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Small helpers to lay out objects as the engine's scenes and prefabs would hold them.
    /// </summary>
    internal static class Build
    {
        /// <summary>
        /// A new object under parent (or at the root) with the given components.
        /// </summary>
        public static GameObject Object(string name, Transform parent = null, params Type[] components)
        {
            var go = new GameObject(name, components);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// A new object holding component T, returned.
        /// </summary>
        public static T Add<T>(string name, Transform parent = null) where T : Component
        {
            return Object(name, parent, typeof(T)).GetComponent<T>();
        }

        /// <summary>
        /// Sets a serialized field, as the inspector would.
        /// </summary>
        public static T Set<T>(this T target, string field, object value)
        {
            var type = target.GetType();
            while (type != null)
            {
                var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (info != null)
                {
                    info.SetValue(target, value);
                    return target;
                }

                type = type.BaseType;
            }

            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>
        /// Builds a prefab (an asset: no scene, no lifecycle) and registers it at path.
        /// </summary>
        public static GameObject Prefab(string path, Action<GameObject> fill)
        {
            using (new PrefabScope())
            {
                var root = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
                fill(root);
                Resources.RegisterPrefab(path, root);
                return root;
            }
        }
    }
}
