/*
 * Copies an array into a new array of the same element type and length, cloning each element
 * unless it is null or the element type counts as simple.
 */
using System;
using System.Collections;

namespace Cloner.Handlers
{
    public class ArrayPropertyHandler : PropertyHandler
    {
        public override object HandleRequest(Type type, object obj)
        {
            if (!type.IsArray)
                return Successor?.HandleRequest(type, obj);

            var retType = type.GetElementType();
            var items = (IList)obj;
            var newInstance = Array.CreateInstance(retType, items.Count);
            for (var i = 0; i < items.Count; i++)
            {
                
                var item = items[i];
                var clone = item == null || retType.IsSimpleType() ? item : item.Clone();
                // An element that is not an instance of the element type is converted with
                // Convert.ChangeType before being stored.
                var @new = retType.IsInstanceOfType(clone) ? clone : Convert.ChangeType(clone, retType);
                newInstance.SetValue(@new, i);
            }

            return newInstance;
        }

    }

}
