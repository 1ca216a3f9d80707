using System;

namespace Cloner.Handlers
{
    public class EnumerableWithAddMethodPropertyHandler : PropertyHandler
    {
        public override object HandleRequest(Type propInfo, object obj)
        {
            if (propInfo.IsEnumerable() && propInfo.HasMethod("Add"))
                return Invoker.ResolveTypeByMethod("Add", propInfo, obj);

            return Successor?.HandleRequest(propInfo, obj);
        }
    }
}
