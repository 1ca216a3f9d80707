using System;

namespace Cloner.Handlers
{
    public class EnumerableWithEnqueueMethodPropertyHandler : PropertyHandler
    {
        public override object HandleRequest(Type propInfo, object obj)
        {
            if (propInfo.IsEnumerable() && propInfo.HasMethod("Enqueue"))
                return Invoker.ResolveTypeByMethod("Enqueue", propInfo, obj);

            return Successor?.HandleRequest(propInfo, obj);
        }
    }
}
