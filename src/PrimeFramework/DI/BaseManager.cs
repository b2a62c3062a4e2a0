using UnityEngine;

namespace PrimeFramework.DI
{
    /// <summary>
    /// A manager bound once per type by <see cref="Container"/>. Binding runs InstallBindings,
    /// SetupLifeCycle, every Hooker's Hook and then Hooked.
    /// </summary>
    public abstract class BaseManager : MonoBehaviour
    {
        protected virtual void InstallBindings(ModuleInject inject)
        {
        }

        protected virtual void SetupLifeCycle(Scope scope)
        {
        }

        protected virtual void Hooked()
        {
        }

        internal void Bind()
        {
            InstallBindings(new ModuleInject());
            SetupLifeCycle(new Scope(this));
            foreach (var hooker in GetComponentsInChildren<Hook.Hooker>(true))
            {
                hooker.Hook(gameObject, this);
            }

            Hooked();
        }
    }

    /// <summary>
    /// Handed to InstallBindings; the managers install their own parts.
    /// </summary>
    public class ModuleInject
    {
    }

    /// <summary>
    /// The lifetime of a bound manager.
    /// </summary>
    public class Scope
    {
        private readonly BaseManager _manager;

        public Scope(BaseManager manager)
        {
            _manager = manager;
        }

        /// <summary>
        /// Keeps the manager across scene loads.
        /// </summary>
        public void DontDestroy()
        {
            Object.DontDestroyOnLoad(_manager.gameObject);
        }
    }
}
