/*
 * Opens a new SQLite connection on each call to a fixed database file kept in the app's personal
 * folder.
 */
using DalveLix.Repository;
using SQLite;
using System;
using System.IO;

namespace DalveLix.Droid.Services
{
    public class DroidSqlite: ISqlite
    {
        public SQLiteConnection GetConnection()
        {
            string sqliteFilename = "DalveLix.db3";
            string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var path = Path.Combine(documentsPath, sqliteFilename);
            // The true flag makes sqlite-net store DateTime values as ticks.
            var conn = new SQLiteConnection(path, true);

            // Return the database connection 
            return conn;
        }

    }
}
