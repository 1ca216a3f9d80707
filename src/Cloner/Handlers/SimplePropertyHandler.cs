using System;


namespace Cloner.Handlers
{
    public class SimplePropertyHandler : PropertyHandler
    {
        public override object HandleRequest(Type propInfo, object obj)
        {
            if (!propInfo.IsSimpleType())
                return Successor?.HandleRequest(propInfo,obj);

            return obj;
        }
    }
}
