using System;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace Cloner
{
    public static class TypeChecker
    {
        public static bool HasMethod(this Type info, string methodName)
        {
            var listMethods = info.GetRuntimeMethods().Select(s => s.Name);
            return listMethods.Contains(methodName);
        }

        public static bool IsString(this Type info)
        {
            return info == typeof(string);
        }

        public static bool IsEnumerable(this Type info)
        {
            var result = info.GetTypeInfo().ImplementedInterfaces.Contains(typeof(IEnumerable));
            return result;
        }

        public static bool IsDictionary(this Type info)
        {
            var interfaces = info.GetTypeInfo().ImplementedInterfaces;
            var result = interfaces.Contains(typeof(IDictionary));
            return result;
        }

        public static bool IsComplex(this Type info)
        {
            var result = info.GetTypeInfo().IsClass && info != typeof(object) && !typeof(Delegate).IsAssignableFrom(info);
            return result;
        }

        public static bool IsSimpleType(this Type info)
        {
            if (info.IsArray)
                return false;
            var result = info.IsString() || !info.IsComplex();
            return result;
        }
    }
}
