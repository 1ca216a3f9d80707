/*
 * Pushes items in reverse order. A stack holding 1, 2, 3 with 3 on top enumerates as 3, 2, 1, is
 * reversed to 1, 2, 3, and pushing those leaves 3 on top again.
 */
using System;
using System.Collections;
using System.Linq;

namespace Cloner.Handlers
{
    public class EnumerableWithPushMethodPropertyHandler : PropertyHandler
    {
        public override object HandleRequest(Type type, object obj)
        {
            if (type.IsEnumerable() && type.HasMethod("Push"))
                return Invoker.CloneCollectionByMethod("Push", type, ((IEnumerable)obj).Cast<object>().Reverse().ToList());

            return Successor?.HandleRequest(type, obj);
        }
    }
}
