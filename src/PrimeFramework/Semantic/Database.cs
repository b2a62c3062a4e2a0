using PrimeFramework.DI;

namespace PrimeFramework.Semantic
{
    /// <summary>
    /// A manager that holds records; Instance is the bound T.
    /// </summary>
    public abstract class Database<T> : BaseManager where T : Database<T>
    {
        public static T Instance => Container.BindToManager<T>();
    }
}
