/*
 * Rebuilds an enumerable with an Enqueue method, such as a queue, enqueueing each item in
 * enumeration order so the front stays the front.
 */
using System;

namespace Cloner.Handlers
{
    public class EnumerableWithEnqueueMethodPropertyHandler : PropertyHandler
    {
        public override object HandleRequest(Type type, object obj)
        {
            if (type.IsEnumerable() && type.HasMethod("Enqueue"))
                return Invoker.CloneCollectionByMethod("Enqueue", type, obj);

            return Successor?.HandleRequest(type, obj);
        }
    }
}
