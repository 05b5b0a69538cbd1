using System;
using System.IO;
using ManagedDemoReader;
using Mono.Data.Sqlite;

namespace MediaManager.Core
{
    // The program's database: each demo's rating and comment, known by its content (checksum and checksum feed)
    public class SqlManager
    {
        private readonly GUIManager _manager;
        private readonly string _connectionString;

        public SqlManager(GUIManager manager)
        {
            _manager = manager;

            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "UVMediaManager");
            Directory.CreateDirectory(folder);
            _connectionString = "Data Source=" + Path.Combine(folder, "MediaManager.db") + ";Version=3";

            Execute("CREATE TABLE IF NOT EXISTS demos (checksum INTEGER, feed INTEGER, name TEXT, rating INTEGER DEFAULT 1, " +
                    "comment TEXT DEFAULT '', PRIMARY KEY (checksum, feed))", null, null);
        }

        public void InsertDemo(Demo demo)
        {
            Execute("INSERT OR IGNORE INTO demos (checksum, feed, name) VALUES (@checksum, @feed, @value)", demo, demo.DemoName);
        }

        public string GetComment(Demo demo)
        {
            object comment = Execute("SELECT comment FROM demos WHERE checksum = @checksum AND feed = @feed", demo, null);
            return comment == null ? string.Empty : comment.ToString();
        }

        public int GetRating(Demo demo)
        {
            object rating = Execute("SELECT rating FROM demos WHERE checksum = @checksum AND feed = @feed", demo, null);
            return rating == null ? 1 : Convert.ToInt32(rating);
        }

        public void SetComment(Demo demo, string comment)
        {
            InsertDemo(demo);
            Execute("UPDATE demos SET comment = @value WHERE checksum = @checksum AND feed = @feed", demo, comment);
        }

        public void SetRating(Demo demo, int rating)
        {
            InsertDemo(demo);
            Execute("UPDATE demos SET rating = @value WHERE checksum = @checksum AND feed = @feed", demo, rating);
        }

        private object Execute(string sql, Demo demo, object value)
        {
            try
            {
                using (SqliteConnection connection = new SqliteConnection(_connectionString))
                {
                    connection.Open();
                    using (SqliteCommand command = new SqliteCommand(sql, connection))
                    {
                        if (demo != null)
                        {
                            command.Parameters.AddWithValue("@checksum", demo.Checksum);
                            command.Parameters.AddWithValue("@feed", demo.ChecksumFeed);
                        }
                        command.Parameters.AddWithValue("@value", value);
                        return command.ExecuteScalar();
                    }
                }
            }
            catch (Exception e)
            {
                _manager.PrintMessage("Database error: " + e.Message);
                return null;
            }
        }
    }
}
