using Cloner.Handlers;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

namespace Cloner.Handlers
{
    public class DictionaryPropertyHandler : PropertyHandler
    {
        public override object HandleRequest(Type propInfo, object obj)
        {
            if (!propInfo.IsDictionary())
                return Successor?.HandleRequest(propInfo, obj);

            var genericTypes = propInfo.GenericTypeArguments;
            var dicType = typeof(Dictionary<,>);

            var constructed = genericTypes.Any() ? dicType.MakeGenericType(genericTypes) : propInfo;
            var newInstance = (IDictionary)Activator.CreateInstance(constructed);
            var originDictionary = (IDictionary)obj;
            foreach (var item in originDictionary)
            {
                var keyVal = (DictionaryEntry)item;
                var key = keyVal.Key.GetType().IsSimpleType() ? keyVal.Key : keyVal.Key.Clone();
                var val = keyVal.Value == null || keyVal.Value.GetType().IsSimpleType() ? keyVal.Value : keyVal.Value.Clone();
                newInstance.Add(key, val);
            }

            return newInstance;

        }
    }
}
