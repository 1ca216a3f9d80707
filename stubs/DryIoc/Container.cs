// Stand-in for DryIoc: a container with transient and singleton registrations and constructor injection.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DryIoc
{
    public sealed class Reuse
    {
        public static readonly Reuse Singleton = new Reuse();
    }

    public class Container
    {
        private readonly Dictionary<Type, Func<object>> _factories = new Dictionary<Type, Func<object>>();
        private readonly object _locker = new object();

        public void Register<TService, TImplementation>(Reuse reuse = null) where TImplementation : TService
        {
            Register(typeof(TService), typeof(TImplementation), reuse);
        }

        public void Register<TService>(Reuse reuse = null)
        {
            Register(typeof(TService), typeof(TService), reuse);
        }

        public void RegisterInstance<TService>(TService instance)
        {
            lock (_locker)
            {
                _factories[typeof(TService)] = () => instance;
            }
        }

        public object Resolve(Type serviceType)
        {
            Func<object> factory;
            lock (_locker)
            {
                if (!_factories.TryGetValue(serviceType, out factory))
                    throw new InvalidOperationException(string.Format("Unable to resolve {0}: it is not registered", serviceType));
            }
            return factory();
        }

        private void Register(Type serviceType, Type implementationType, Reuse reuse)
        {
            Func<object> create = () => Create(implementationType);
            if (reuse == Reuse.Singleton)
            {
                var singleton = new Lazy<object>(create);
                create = () => singleton.Value;
            }
            lock (_locker)
            {
                _factories[serviceType] = create;
            }
        }

        private object Create(Type implementationType)
        {
            // Takes the constructor with the most parameters, whereas DryIoc by default rejects a
            // type with more than one public constructor.
            var constructor = implementationType.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            return constructor.Invoke(arguments);
        }
    }

    public static class Resolver
    {
        public static T Resolve<T>(this Container container)
        {
            return (T)container.Resolve(typeof(T));
        }
    }
}
