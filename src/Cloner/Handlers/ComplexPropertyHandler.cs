using System;

namespace Cloner.Handlers
{
    public class ComplexPropertyHandler : PropertyHandler
    {
        public override object HandleRequest(Type propInfo, object obj)
        {
            if (!propInfo.IsComplex())
                return Successor?.HandleRequest(propInfo, obj);
            
            return obj.Clone();
        }
    }
}
