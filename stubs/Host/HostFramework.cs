// Stand-in for the maker's host framework (TALDAVEL.Framework.*) and its plug-in interface
// (Elrozo.PluginServiceInterface): the types BGQDataCheck and DLTBBGEntity use. The host program sets the current
// project (MapsManager.Instance) and hands a CheckParametr to the checks; tests and the example do the host's part.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using ESRI.ArcGIS.Geometry;

namespace Elrozo.PluginServiceInterface
{
    [Flags]
    public enum CheckType { AttributeCheck = 1, GraphicCheck = 2 }

    public enum EnumErrorType { 错误 }

    public class CheckParametr
    {
        public object DataSource { get; set; }
        public CheckType CheckType { get; set; }
        public string RuleName { get; set; }
        public List<CheckResult> CheckResults { get; set; }
    }

    public class CheckResult
    {
        public string ErrorDesc { get; set; }
        public string Synopsis { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorLayer { get; set; }
        public string ErrorCategory { get; set; }
        public string ErrorArea { get; set; }
        public int ObjectID { get; set; }
        public EnumErrorType ErrorType { get; set; }
    }

    public class DataCheckResult { }
}

namespace TALDAVEL.Framework.Utils
{
    public static class LogAPI
    {
        public static void Debug(string message) { Console.Error.WriteLine(message); }
        public static void Debug(Exception ex) { Console.Error.WriteLine(ex); }
    }
}

namespace TALDAVEL.Framework.Utils.ExtensionMethod
{
    public static class StringExtension
    {
        public static string ToTrim(this string text) => text?.Trim();
    }
}

namespace TALDAVEL.Framework.Utils.Utility
{
    public static class TBToList
    {
        /// <summary>Maps each row to a new T: a column fills the property of the same name (case-insensitive); NULL
        /// leaves the property unset; integer IDs become their text for string properties.</summary>
        public static List<T> ToList<T>(DataTable table) where T : new()
        {
            var properties = typeof(T).GetProperties().Where(p => p.CanWrite && table.Columns.Contains(p.Name)).ToList();
            var list = new List<T>();
            foreach (DataRow row in table.Rows)
            {
                var item = new T();
                foreach (var p in properties)
                {
                    object value = row[p.Name];
                    if (value != DBNull.Value) p.SetValue(item, p.PropertyType == typeof(string) ? value.ToString() : Convert.ChangeType(value, p.PropertyType));
                }
                list.Add(item);
            }
            return list;
        }
    }
}

namespace TALDAVEL.Framework.Maps
{
    public interface IMapService { object GetProjectInfo(); }

    public class MapsManager : IMapService
    {
        public static MapsManager Instance { get; } = new MapsManager();
        public object CurrProjectInfo { get; set; }
        public IMapService MapService => this;
        public object GetProjectInfo() => CurrProjectInfo;
    }
}

namespace TALDAVEL.Framework.Platform
{
    public enum DicTypeEnum { DLDM, TBXH, ZZSX, QSXZ, GDPDJB }

    public class DataDicTionary
    {
        public string CODE { get; set; }
        public string NAME { get; set; }
        public string DisplayName { get; set; }
        public string OWNERDIC { get; set; }
    }

    /// <summary>The host's current project: its code and the path of its dictionary database.</summary>
    public class ProjectInfo
    {
        public string CODE { get; set; }
        public string DicDataPath { get; set; }
        public string GetDicDataPath() => DicDataPath;
    }
}

namespace TALDAVEL.Framework.DBOperator
{
    public enum DatabaseType { SqliteDB }

    public interface IRDBHelper
    {
        DataTable ExecuteDatatable(string tableName, string sql, bool flag);
        void DisConnect();
    }

    public static class RDBFactory
    {
        /// <summary>Opens the SQLite file named by the connection string ("Data Source=path").</summary>
        public static IRDBHelper CreateDbHelper(string connectionString, DatabaseType type) => new SqliteHelper(connectionString);

        private sealed class SqliteHelper : IRDBHelper
        {
            private readonly SQLiteConnection connection;
            public SqliteHelper(string connectionString) { connection = new SQLiteConnection(connectionString); connection.Open(); }
            /// <summary>Runs a query into a DataTable named tableName. The callers always pass true for the flag, whose
            /// meaning in the host is not known; it changes nothing here.</summary>
            public DataTable ExecuteDatatable(string tableName, string sql, bool flag)
            {
                var table = new DataTable(tableName);
                using (var command = new SQLiteCommand(sql, connection))
                using (var adapter = new SQLiteDataAdapter(command)) adapter.Fill(table);
                return table;
            }
            public void DisConnect() { connection.Dispose(); }
        }
    }
}

namespace TALDAVEL.Framework.AE.ExtensionMethod
{
    public static class GeometryExtension
    {
        /// <summary>Esri JSON of the geometry; null for a null geometry.</summary>
        public static string ToJson(this IGeometry geometry)
        {
            if (geometry == null) return null;
            var writer = new ESRI.ArcGIS.esriSystem.JSONWriterClass();
            writer.WriteToString();
            new JSONConverterGeometryClass().WriteGeometry(writer, null, geometry, false);
            return System.Text.Encoding.UTF8.GetString(writer.GetStringBuffer());
        }
    }
}
