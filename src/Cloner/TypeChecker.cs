/*
 * Classifies types for the copy handlers. A type is simple, and copied as is, when it is a string
 * or is not a class other than object or a delegate; arrays are never simple.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace Cloner
{
    public static class TypeChecker
    {
        public static bool HasMethod(this Type type, string methodName)
        {
            // Matches by name only, whatever the parameters, so an Add taking two parameters also
            // counts.
            var listMethods = type.GetRuntimeMethods().Select(s => s.Name);
            return listMethods.Contains(methodName);
        }

        public static bool IsString(this Type type)
        {
            return type == typeof(string);
        }

        public static bool IsEnumerable(this Type type)
        {
            return type.GetTypeInfo().ImplementedInterfaces.Contains(typeof(IEnumerable));
        }

        public static bool IsDictionary(this Type type)
        {
            var interfaces = type.GetTypeInfo().ImplementedInterfaces;
            return interfaces.Contains(typeof(IDictionary));
        }

        public static bool IsComplex(this Type type)
        {
            return type.GetTypeInfo().IsClass && type != typeof(object) && !typeof(Delegate).IsAssignableFrom(type);
        }

        public static bool IsSimpleType(this Type type)
        {
            if (type.IsArray)
                return false;
            // Examples: int, string and Action are simple, while List<int> and int[] are not.
            return type.IsString() || !type.IsComplex();
        }
    }
}
