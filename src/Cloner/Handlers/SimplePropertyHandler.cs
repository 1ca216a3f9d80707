/*
 * Returns values typed as value types, strings, interfaces, object or delegates unchanged, as the
 * same value or reference.
 */
using System;


namespace Cloner.Handlers
{
    public class SimplePropertyHandler : PropertyHandler
    {
        public override object HandleRequest(Type type, object obj)
        {
            if (!type.IsSimpleType())
                return Successor?.HandleRequest(type,obj);

            return obj;
        }
    }
}
