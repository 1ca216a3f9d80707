/*
 * Stores and filters JSON objects in SQLite by their Key string, building on the generic SQLite
 * repository. The async variant runs the same lookup on the thread pool.
 */
using DalveLix.Domain.Model;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DalveLix.Repository
{
    public interface IJsonObjectRepository : IRepository<JsonObjectRepoObj>
    {
        IEnumerable<JsonObjectRepoObj> FilterByKey(string key);
        Task<IEnumerable<JsonObjectRepoObj>> FilterByKeyAsync(string key);
    }

    public class JsonObjectRepository : SqlLiteRepository<JsonObjectRepoObj>, IJsonObjectRepository
    {
        public JsonObjectRepository(ISqlite sqlite) : base(sqlite)
        {
        }
        public IEnumerable<JsonObjectRepoObj> FilterByKey(string key)
        {
            lock (Locker)
            {
                // ToList runs the query while the lock is held, because a deferred query would
                // only run after the lock was released. An unknown key gives an empty list.
                return (from s in Queryable where s.Key == key select s).ToList();
            }
        }

        public async Task<IEnumerable<JsonObjectRepoObj>> FilterByKeyAsync(string key)
        {
            return await Task.Run(() =>
            {
                return FilterByKey(key);
            });
        }
    }
}
