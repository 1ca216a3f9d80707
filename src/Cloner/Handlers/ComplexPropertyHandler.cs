/*
 * Clones any class other than object or a delegate by recursing through Clone.
 */
using System;

namespace Cloner.Handlers
{
    public class ComplexPropertyHandler : PropertyHandler
    {
        public override object HandleRequest(Type type, object obj)
        {
            if (!type.IsComplex())
                return Successor?.HandleRequest(type, obj);
            
            return obj.Clone();
        }
    }
}
