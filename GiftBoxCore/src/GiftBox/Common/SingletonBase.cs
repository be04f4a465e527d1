/*
 * Provides lazily created, thread-safe singletons. The first read of Instance builds the object
 * through Activator with nonPublic set to true, so derived classes can keep private constructors.
 * The two-parameter form builds CT but exposes it typed as IT.
 */
namespace GiftBox.Common
{
    using System;
    using System.Collections.Concurrent;

    public abstract class SingletonBase<T> where T : class
    {
        private static readonly Lazy<T> _instance = new Lazy<T>(CreateSingletonInstance);
        public static T Instance
        {
            get { return _instance.Value; }
        }

        private static T CreateSingletonInstance()
        {
            return Activator.CreateInstance(typeof(T), true) as T;
        }

        protected SingletonBase() { }
    }

    public abstract class SingletonBase<IT, CT>
        where IT : class
        where CT : IT
    {
        private static readonly Lazy<IT> _instance = new Lazy<IT>(() => CreateSingletonInstance());
        public static IT Instance
        {
            get { return _instance.Value; }
        }

        private static IT CreateSingletonInstance()
        {
            return Activator.CreateInstance(typeof(CT), true) as IT;
        }

        protected SingletonBase() { }
    }
}
