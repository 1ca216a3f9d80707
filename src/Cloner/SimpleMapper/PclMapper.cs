/*
 * Keeps a list of user-supplied map functions, one per exact source and destination type pair, and
 * runs the matching one when Map is called. AddMap wraps each function in a typed builder that
 * records both types and casts the untyped arguments back when invoked. Lookups compare runtime
 * types for equality, so an instance of a subclass does not match a map registered for its base.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cloner.SimpleMapper.Abstract;

namespace Cloner.SimpleMapper
{
    public class PclMapper : IMapper, IMapperBuilder
    {
        private readonly List<IOnMapInstanceBuilder> _maps;

        public PclMapper()
        {
            _maps = new List<IOnMapInstanceBuilder>();
        }

        /// <summary>
        /// AddMap refuses a second map for the same pair, so at most one entry can match here.
        /// </summary>
        private IOnMapInstanceBuilder FindMap(Type sourceType, Type destType)
        {
            return _maps.SingleOrDefault(s => s.SourceType == sourceType
                                                       && s.DestinationType == destType);
        }
        public void AddMap<TSource, TDest>(Func<TSource, TDest, TDest> mapBuilder)
        {
            if (FindMap(typeof(TSource), typeof(TDest)) != null)
                throw new Exception(string.Format("Already exist a map from type {0} to type {1}", typeof(TSource), typeof(TDest)));
            var instance = new OnMapInstanceBuilder<TSource, TDest>(mapBuilder);
            _maps.Add(instance);
        }
        public void Map(object source, object destination)
        {
            var builder = FindMap(source.GetType(), destination.GetType());
            if (builder == null)
                throw new Exception(string.Format("No map from type {0} to type {1}", source.GetType(), destination.GetType()));
            // The function's return value is discarded, so it has an effect only by writing into
            // the given destination.
            builder.Invoke(source, destination);
        }
        public T Map<T>(object source)
        {
            var builder = FindMap(source.GetType(), typeof(T));
            if (builder == null)
                throw new Exception(string.Format("No map from type {0} to type {1}", source.GetType(), typeof(T)));
            // No destination is passed, so for a reference-type TDest the function receives null
            // and must create and return the result itself.
            return (T)builder.Invoke(source);
        }
    }
    internal class OnMapInstanceBuilder<TSource, TDestination> : IOnMapInstanceBuilder
    {
        private readonly Func<TSource, TDestination,TDestination> _funcBuilder;

        public OnMapInstanceBuilder(Func<TSource,TDestination,TDestination>  funcBuilder)
        {
            _funcBuilder = funcBuilder;
            SourceType = typeof(TSource);
            DestinationType = typeof(TDestination);
        }
        public object Invoke(object source, object destination = null)
        {
            return _funcBuilder.Invoke((TSource)source, (TDestination)destination);
        }
        public Type SourceType { get; }
        public Type DestinationType { get; }
    }
}
