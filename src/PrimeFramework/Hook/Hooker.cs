using UnityEngine;

namespace PrimeFramework.Hook
{
    public interface IHooker
    {
        /// <summary>
        /// Called once when the manager this hook sits on is bound.
        /// </summary>
        void Hook(object present, object baseManager);
    }

    /// <summary>
    /// A component on a manager's prefab that extends the manager when it is bound.
    /// </summary>
    public abstract class Hooker : MonoBehaviour, IHooker
    {
        public abstract void Hook(object present, object baseManager);
    }
}
