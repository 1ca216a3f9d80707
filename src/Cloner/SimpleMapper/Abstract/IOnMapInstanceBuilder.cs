/*
 * A registered map, described by its source and destination types and callable with untyped
 * objects.
 */
using System;

namespace Cloner.SimpleMapper.Abstract
{
    internal interface IOnMapInstanceBuilder
    {
        Type SourceType { get; }
        Type DestinationType { get; }
        object Invoke(object source, object destination = null);
    }
}
