/*
 * Copies a dictionary entry by entry into a new instance, reusing keys and values of simple
 * runtime types and cloning the rest.
 */
using Cloner.Handlers;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

namespace Cloner.Handlers
{
    public class DictionaryPropertyHandler : PropertyHandler
    {
        public override object HandleRequest(Type type, object obj)
        {
            if (!type.IsDictionary())
                return Successor?.HandleRequest(type, obj);

            var genericTypes = type.GenericTypeArguments;
            var dicType = typeof(Dictionary<,>);

            // A generic source type yields a plain Dictionary with the same type arguments, e.g.
            // Dictionary<string,int> for any IDictionary with those arguments. A non-generic type
            // is recreated as itself.
            var constructed = genericTypes.Any() ? dicType.MakeGenericType(genericTypes) : type;
            var newInstance = (IDictionary)Activator.CreateInstance(constructed);
            var originDictionary = (IDictionary)obj;
            foreach (var item in originDictionary)
            {
                var keyVal = (DictionaryEntry)item;
                var key = keyVal.Key.GetType().IsSimpleType() ? keyVal.Key : keyVal.Key.Clone();
                // Keys are not null-checked, while a null value is stored as null.
                var val = keyVal.Value == null || keyVal.Value.GetType().IsSimpleType() ? keyVal.Value : keyVal.Value.Clone();
                newInstance.Add(key, val);
            }

            return newInstance;

        }
    }
}
