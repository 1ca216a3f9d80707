/*
 * Deep-copies and maps objects by reflection. Each writable property with a non-null value is
 * passed through a chain of handlers that picks a copy strategy from the property's declared type,
 * and the result is written to the destination. Clone builds or fills a copy of the same type,
 * while Map copies into another type by matching property name and type. The chain is built once
 * in the static constructor and shared by every call, and handlers copy nested objects by calling
 * back into Clone.
 */
using System;
using System.Linq;
using System.Reflection;
using Cloner.Handlers;

namespace Cloner
{
    public static class ClonerExtension
    {
        /// <summary>
        /// Head of the handler chain; a handler that declines a value passes it to its successor.
        /// </summary>
        private static readonly PropertyHandler Handler;

        /// <summary>
        /// Order matters: strings are claimed as simple before any enumerable handler sees them,
        /// and dictionaries come before the Add handler because they also enumerate and have Add.
        /// The complex handler comes last and takes classes.
        /// </summary>
        static ClonerExtension()
        {
            //build chain
            Handler = new SimplePropertyHandler();
            var dictionaryHandler = new DictionaryPropertyHandler();
            var arrayHandler = new ArrayPropertyHandler();
            var enumerableWithAddMethodPropertyHandler = new EnumerableWithAddMethodPropertyHandler();
            var enumerableWithEnqueueMethodPropertyHandler = new EnumerableWithEnqueueMethodPropertyHandler();
            var enumerableWithPushMethodPropertyHandler = new EnumerableWithPushMethodPropertyHandler();
            Handler.SetSuccessor(dictionaryHandler);
            dictionaryHandler.SetSuccessor(arrayHandler);
            arrayHandler.SetSuccessor(enumerableWithAddMethodPropertyHandler);
            enumerableWithAddMethodPropertyHandler.SetSuccessor(enumerableWithEnqueueMethodPropertyHandler);
            enumerableWithEnqueueMethodPropertyHandler.SetSuccessor(enumerableWithPushMethodPropertyHandler);
            enumerableWithPushMethodPropertyHandler.SetSuccessor(new ComplexPropertyHandler());

        }

        public static T Clone<T>(this T obj) where T : new()
        {
            // Instantiates the runtime type, not T, through its parameterless constructor, so a
            // derived object typed as its base still clones to the derived type.
            var retObj = (T)Activator.CreateInstance(obj.GetType());
            InnerClone(obj, retObj);
            return retObj;
        }

        public static void Clone<T>(this T origin, T dest)
        {
            InnerClone(origin, dest);
        }

        private static T InnerClone<T>(T origin, T dest)
        {
            var type = origin.GetType().GetTypeInfo();
            foreach (var propInfo in type.GetRuntimeProperties())
            {
                if (!propInfo.CanWrite)
                    continue;
                // Null values are skipped, so when an existing dest is filled, its current value
                // for that property stays in place.
                object dataToCopy = propInfo.GetValue(origin);
                if (dataToCopy == null)
                    continue;

                object clone = Handler.HandleRequest(propInfo.PropertyType, dataToCopy);
                propInfo.SetValue(dest, clone);

            }
            return dest;
        }

        public static void Map(this object source, object dest)
        {
            InnerMap<object,object>(source, dest);
        }


        /// <summary>
        /// Computacionalmente mais caro que o OnMap pois está utilizando reflection.
        /// Porém para fins de design Ele é o ideial onde o Desenvolvedor não se preocupa se os campos do source e do dest estão em ordem ou não.
        /// </summary>
        public static T Map<T>(this object obj) where T : new()
        {
            var retObj = (T)Activator.CreateInstance(typeof(T));
            InnerMap(obj, retObj);
            return retObj;
        }


        private static TDest InnerMap<TSource, TDest>(TSource origin, TDest dest)
        {
            var sourceType = origin.GetType().GetTypeInfo();
            var destType = dest.GetType().GetTypeInfo();
            foreach (var propInfo in sourceType.GetRuntimeProperties())
            {
                if (!propInfo.CanWrite)
                    continue;

                var dataToCopy = propInfo.GetValue(origin);
                if (dataToCopy == null)
                    continue;
                // Pairs properties on name and exact type, so a source int Age and a dest long Age
                // are not paired and the value is not copied.
                var destPropInfo =
                    destType.GetRuntimeProperties().SingleOrDefault(
                        s => s.Name == propInfo.Name && s.PropertyType == propInfo.PropertyType);
                if (destPropInfo == null || !destPropInfo.CanWrite)
                    continue;
                var clone = Handler.HandleRequest(propInfo.PropertyType, dataToCopy);
                destPropInfo.SetValue(dest, clone);
            }
            return dest;
        }
    }
}
