/*
 * Provides an ISqlite for tests that uses a fresh temp database file unless a path is given, so
 * passing an earlier Path reopens that data.
 */
using System;
using System.IO;
using DalveLix.Repository;
using SQLite;

namespace DalveLix.Tests
{
    public class TestSqlite : ISqlite
    {
        public TestSqlite(string path = null)
        {
            Path = path ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dalvelix-" + Guid.NewGuid() + ".db3");
        }

        public string Path { get; }

        public SQLiteConnection GetConnection()
        {
            // A new connection is opened on every call.
            return new SQLiteConnection(Path, true);
        }
    }
}
