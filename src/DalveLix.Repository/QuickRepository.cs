/*
 * Keeps one setting value per QuickSettingsType in SQLite, so callers read, upsert or delete by
 * that enum instead of by row id. Each keyed method first finds the row with Get and then passes
 * the change to the base Add, Update or Remove. The async methods wrap their synchronous twins in
 * Task.Run.
 */
using DalveLix.Domain.Model;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace DalveLix.Repository
{
    public interface IQuickRepository : IRepository<QuickSetting>
    {
        QuickSetting Get(QuickSettingsType key);
        bool AddOrUpdate(QuickSettingsType key, string value);
        bool DeleteByKey(QuickSettingsType key);
        Task<QuickSetting> GetAsync(QuickSettingsType key);
        Task<bool> AddOrUpdateAsync(QuickSettingsType key, string value);
        Task<bool> DeleteByKeyAsync(QuickSettingsType key);
    }

    public class QuickRepository : SqlLiteRepository<QuickSetting>, IQuickRepository
    {
        public QuickRepository(ISqlite sqlite) : base(sqlite)
        {
        }

        public QuickSetting Get(QuickSettingsType keyType)
        {
            // SingleOrDefault returns null when no row has this key and throws if two rows share
            // it, so AddOrUpdate is what keeps one row per key.
            return Queryable.SingleOrDefault(s => s.KeyType == keyType);
        }

        public bool AddOrUpdate(QuickSettingsType key, string value)
        {
            QuickSetting obj = Get(key);
            if (obj == null)
            {
                return Add(new QuickSetting { KeyType = key, Value = value });
            }
            else
            {
                obj.Value = value;
                // The fetched row keeps its Id, so Update rewrites that same row instead of
                // inserting another.
                return Update(obj);
            }
        }

        public bool DeleteByKey(QuickSettingsType key)
        {
            var obj = Get(key);
            if(obj != null)
                return Remove(obj.Id);
            return false;
        }

        public async Task<QuickSetting> GetAsync(QuickSettingsType key)
        {
            return await Task.Run(() =>
            {
                return Get(key);
            });
        }

        public async Task<bool> AddOrUpdateAsync(QuickSettingsType key, string value)
        {
            return await Task.Run(() =>
            {
                return AddOrUpdate(key, value);
            });
        }

        public async Task<bool> DeleteByKeyAsync(QuickSettingsType key)
        {
            return await Task.Run(() =>
            {
                return DeleteByKey(key);
            });
        }
    }
}
