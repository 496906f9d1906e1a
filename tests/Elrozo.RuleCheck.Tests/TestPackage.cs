using System;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Elrozo.RuleCheck.Tests
{
    /// <summary>Builds test input: SQLite packages with given tables and rows, and Esri JSON parcels.</summary>
    internal static class TestPackage
    {
        /// <summary>A new empty folder under the system temp folder.</summary>
        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "rulecheck-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Adds a table to the SQLite file at dbPath (created when missing) and inserts the rows. A column is
        /// "NAME" (TEXT) or "NAME TYPE"; row values go in as parameters (null for NULL).
        /// </summary>
        public static string AddTable(string dbPath, string table, string[] columns, params object[][] rows)
        {
            using (var connection = new SQLiteConnection("Data Source=" + dbPath))
            {
                connection.Open();
                string definitions = string.Join(",", columns.Select(c => c.Contains(' ') ? c : c + " TEXT"));
                using (var create = new SQLiteCommand($"CREATE TABLE {table} ({definitions})", connection)) create.ExecuteNonQuery();
                string names = string.Join(",", columns.Select(c => c.Split(' ')[0]));
                string marks = string.Join(",", columns.Select((c, i) => "@p" + i));
                foreach (var row in rows)
                {
                    using (var insert = new SQLiteCommand($"INSERT INTO {table} ({names}) VALUES ({marks})", connection))
                    {
                        for (int i = 0; i < columns.Length; i++) insert.Parameters.AddWithValue("@p" + i, row[i] ?? DBNull.Value);
                        insert.ExecuteNonQuery();
                    }
                }
            }
            return dbPath;
        }

        /// <summary>Esri JSON of a rectangle (exterior ring clockwise, as ArcGIS writes it), in wkid 4490 by default.</summary>
        public static string Rectangle(double xmin, double ymin, double xmax, double ymax, int wkid = 4490)
        {
            string P(double x, double y) => "[" + x.ToString("R", CultureInfo.InvariantCulture) + "," + y.ToString("R", CultureInfo.InvariantCulture) + "]";
            return "{\"rings\":[[" + P(xmin, ymin) + "," + P(xmin, ymax) + "," + P(xmax, ymax) + "," + P(xmax, ymin) + "," + P(xmin, ymin) +
                "]],\"spatialReference\":{\"wkid\":" + wkid + "}}";
        }
    }
}
