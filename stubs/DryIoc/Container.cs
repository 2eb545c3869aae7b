// Stand-in for the DryIoc package, which the registry does not serve: a small container with the
// members the app calls (Register with Reuse.Singleton, Resolve with IfUnresolved).
using System;
using System.Collections.Generic;
using System.Linq;

namespace DryIoc
{
    public enum IfUnresolved { Throw, ReturnDefault }

    public class Reuse
    {
        public static readonly Reuse Transient = new Reuse();
        public static readonly Reuse Singleton = new Reuse();
    }

    public interface IResolver
    {
        object Resolve(Type serviceType, IfUnresolved ifUnresolved);
    }

    public interface IContainer : IResolver
    {
        void Register(Type serviceType, Type implementationType, Reuse reuse);
    }

    public class Container : IContainer
    {
        private readonly Dictionary<Type, Func<object>> _factories = new Dictionary<Type, Func<object>>();
        private readonly object _locker = new object();

        public void Register(Type serviceType, Type implementationType, Reuse reuse)
        {
            Func<object> create = () => Create(implementationType);
            if (reuse == Reuse.Singleton)
            {
                var instance = new Lazy<object>(create);
                create = () => instance.Value;
            }
            // A repeated registration replaces the earlier one in this stub; DryIoc by default
            // keeps both, and resolving that type then throws.
            lock (_locker)
                _factories[serviceType] = create;
        }

        public object Resolve(Type serviceType, IfUnresolved ifUnresolved)
        {
            Func<object> create;
            lock (_locker)
                _factories.TryGetValue(serviceType, out create);
            if (create != null)
                return create();
            if (ifUnresolved == IfUnresolved.Throw)
                throw new InvalidOperationException("Unable to resolve " + serviceType.FullName + ": it is not registered.");
            return null;
        }

        private object Create(Type implementationType)
        {
            // Takes the public constructor with fewest parameters; DryIoc by default throws when a
            // type has several public constructors.
            var constructor = implementationType.GetConstructors().OrderBy(c => c.GetParameters().Length).First();
            var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType, IfUnresolved.Throw)).ToArray();
            return constructor.Invoke(arguments);
        }
    }

    public static class Registrator
    {
        public static void Register<TService, TImplementation>(this IContainer container, Reuse reuse = null) where TImplementation : TService
        {
            container.Register(typeof(TService), typeof(TImplementation), reuse ?? Reuse.Transient);
        }

        public static void Register<TService>(this IContainer container, Reuse reuse = null)
        {
            container.Register(typeof(TService), typeof(TService), reuse ?? Reuse.Transient);
        }
    }

    public static class Resolver
    {
        public static TService Resolve<TService>(this IResolver resolver, IfUnresolved ifUnresolved = IfUnresolved.Throw)
        {
            return (TService)resolver.Resolve(typeof(TService), ifUnresolved);
        }
    }
}
