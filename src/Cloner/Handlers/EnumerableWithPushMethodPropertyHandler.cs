using System;
using System.Collections;
using System.Linq;

namespace Cloner.Handlers
{
    public class EnumerableWithPushMethodPropertyHandler : PropertyHandler
    {
        public override object HandleRequest(Type propInfo, object obj)
        {
            if (propInfo.IsEnumerable() && propInfo.HasMethod("Push"))
                return Invoker.ResolveTypeByMethod("Push", propInfo, ((IEnumerable)obj).Cast<object>().Reverse().ToList());

            return Successor?.HandleRequest(propInfo, obj);
        }
    }
}
