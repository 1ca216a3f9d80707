using System;
using System.IO;
using DalveLix.Repository;
using SQLite;

namespace DalveLix.Tests
{
    public class TestSqlite : ISqlite
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dalvelix-" + Guid.NewGuid() + ".db3");

        public SQLiteConnection GetConnection()
        {
            return new SQLiteConnection(Path, true);
        }
    }
}
