/*
 * Gives each entity type stored in SQLite read, insert, update and delete over a connection taken
 * from ISqlite, and creates the type's table when the repository is constructed. The synchronous
 * methods do their work inside a lock. Each async method runs its synchronous twin through
 * Task.Run, which occupies a pool thread instead of the caller.
 */
using DalveLix.Domain;
using SQLite;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DalveLix.Repository
{
    public interface IRepository<T> where T : IHaveId
    {
        IQueryable<T> Queryable { get; }
        IEnumerable<T> GetAll();
        Task<IEnumerable<T>> GetAllAsync();
        T Get(object id);
        Task<T> GetAsync(object id);
        Task<bool> AddAsync(T item);
        bool Add(T item);
        bool Remove(object id);
        Task<bool> RemoveAsync(object id);
        bool Update(T item);
        Task<bool> UpdateAsync(T item);
    }

    public interface ISqlite
    {
        SQLiteConnection GetConnection();
    }

    public class SqlLiteRepository<T> : IRepository<T> where T : IHaveId, new()
    {
        /// <summary>
        /// Because this field is static in a generic class, there is one lock per entity type T. It
        /// is shared by every repository of that T but not across different types.
        /// </summary>
        protected static readonly object Locker = new object();

        protected readonly SQLiteConnection _database;

        public IQueryable<T> Queryable
        {
            get
            {
                // Takes no lock, and each read builds a fresh table query that runs only when the
                // caller enumerates it.
                return _database.Table<T>().AsQueryable();
            }
        }

        public SqlLiteRepository(ISqlite sqlite)
        {
            _database = sqlite.GetConnection();
            // These flags make the Id property an auto-incrementing primary key, which Get, Remove
            // and Update match rows by.
            _database.CreateTable<T>(CreateFlags.ImplicitPK | CreateFlags.ImplicitIndex | CreateFlags.AutoIncPK);
        }

        public IEnumerable<T> GetAll()
        {
            lock (Locker)
            {
                return _database.Table<T>().ToList();
            }
        }

        public async Task<IEnumerable<T>> GetAllAsync()
        {
            return await Task.Run(() =>
            {
                return GetAll();
            });
        }

        public virtual T Get(object id)
        {
            lock (Locker)
            {
                // The id must be a boxed int, because a long or string fails the cast. A missing
                // row yields default(T).
                return _database.Table<T>().SingleOrDefault(s => s.Id == (int)id);
            }
        }

        public async Task<T> GetAsync(object id)
        {
            return await Task.Run(() =>
            {
                return Get(id);
            });
        }

        public async Task<bool> AddAsync(T item)
        {
            return await Task.Run(() =>
            {
                return Add(item);
            });
        }

        public virtual bool Add(T item)
        {
            lock (Locker)
            {
                // Insert returns the number of rows written, so true means the row was stored.
                return _database.Insert(item) > 0;
            }
        }

        public virtual bool Remove(object id)
        {
            // Looking the row up first turns an unknown id into false instead of passing a null
            // object to Delete.
            var obj = Get(id);
            if (obj == null) return false;

            lock (Locker)
            {
                return _database.Delete(obj) > 0;
            }
        }

        public async Task<bool> RemoveAsync(object id)
        {
            return await Task.Run(() =>
            {
                return Remove(id);
            });
        }

        public virtual bool Update(T item)
        {
            lock (Locker)
            {
                // Update matches the row by the item's primary key. An item that was never
                // inserted changes zero rows, which gives false.
                return _database.Update(item) > 0;
            }
        }

        public async Task<bool> UpdateAsync(T item)
        {
            return await Task.Run(() =>
            {
                return Update(item);
            });
        }
    }
}
