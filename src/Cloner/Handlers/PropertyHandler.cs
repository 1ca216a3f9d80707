/*
 * Each handler either copies a value itself or forwards it, returning null when no successor is
 * set.
 */
using System;

namespace Cloner.Handlers
{
    public abstract class PropertyHandler
    {
        protected PropertyHandler Successor;
        public abstract object HandleRequest(Type type, object obj);

        public void SetSuccessor(PropertyHandler successor)
        {
            Successor = successor;
        }
    }
}
