/*
 * Registers a function mapping a source and a destination to the resulting destination.
 */
using System;

namespace Cloner.SimpleMapper.Abstract
{
    public interface IMapperBuilder
    {
        void AddMap<TSource, TDest>(Func<TSource, TDest,TDest> mapBuilder);
    }
}
