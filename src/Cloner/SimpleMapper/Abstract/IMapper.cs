/*
 * Copies a source into a given destination or into a new T.
 */
namespace Cloner.SimpleMapper.Abstract
{
    public interface IMapper
    {
        void Map(object source, object destination);
        T Map<T>(object source);
    }
}
