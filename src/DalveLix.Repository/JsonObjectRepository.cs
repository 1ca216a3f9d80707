using DalveLix.Domain.Model;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DalveLix.Repository
{
    public interface IJsonObjectRepository : IRepository<JsonObjectRepoObj>
    {
        IEnumerable<JsonObjectRepoObj> FilterByKey(string type);
        Task<IEnumerable<JsonObjectRepoObj>> FilterByKeyAsync(string type);
    }

    public class JsonObjectRepository : SqlLiteRepository<JsonObjectRepoObj>, IJsonObjectRepository
    {
        public JsonObjectRepository(ISqlite sqlite) : base(sqlite)
        {
        }
        public IEnumerable<JsonObjectRepoObj> FilterByKey(string type)
        {
            lock (Locker)
            {
                return (from s in Queryable where s.Key == type select s).ToList();
            }
        }

        public async Task<IEnumerable<JsonObjectRepoObj>> FilterByKeyAsync(string type)
        {
            return await Task.Run(() =>
            {
                return FilterByKey(type);
            });
        }
    }
}
