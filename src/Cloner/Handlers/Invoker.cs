/*
 * Creates a new collection of the given type and fills it by invoking a named one-argument method
 * once per item, cloning items that are neither null nor of a simple runtime type.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace Cloner.Handlers
{
    internal class Invoker
    {
        public static object CloneCollectionByMethod(string methodName,Type type, object obj)
        {

            if (!type.GetRuntimeMethods().Select(s => s.Name).Contains(methodName))
                throw new Exception(string.Format("No {0} method on type {1}", methodName, type));
            var genericTypes = type.GenericTypeArguments;
            // For List<int> this looks up Add(int), and a non-generic type is searched with
            // object. Without an exact match, the first method of that name taking one parameter
            // is used.
            var typeArguments = genericTypes.Any() ? genericTypes : new[] { typeof(object) };
            var methodInfo = type.GetRuntimeMethod(methodName, typeArguments)
                ?? type.GetRuntimeMethods().First(s => s.Name == methodName && s.GetParameters().Length == 1);

            var newInstance = Activator.CreateInstance(type);
            foreach (var item in (IEnumerable)obj)
            {
                var clone = item == null || item.GetType().IsSimpleType() ? item : item.Clone();
                methodInfo.Invoke(newInstance, new[] { clone });
            }
            return newInstance;

        }
    }
}
