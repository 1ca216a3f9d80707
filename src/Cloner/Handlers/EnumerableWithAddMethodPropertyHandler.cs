/*
 * Rebuilds an enumerable type that has a method named Add by creating a new instance and adding a
 * copy of each item through Invoker.
 */
using System;

namespace Cloner.Handlers
{
    public class EnumerableWithAddMethodPropertyHandler : PropertyHandler
    {
        public override object HandleRequest(Type type, object obj)
        {
            if (type.IsEnumerable() && type.HasMethod("Add"))
                return Invoker.CloneCollectionByMethod("Add", type, obj);

            return Successor?.HandleRequest(type, obj);
        }
    }
}
