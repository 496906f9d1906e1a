// Stand-in for System.Data.OleDb with the Jet 4.0 provider (.mdb), written from its caller
// src/CheckHelper/MDBHelper.cs: thin wrappers over System.Data.SQLite; "Data Source=<path>" opens the
// SQLite file at that path (the Access workspace stand-in writes .mdb files as SQLite files).
using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;

namespace System.Data.OleDb
{
    public sealed class OleDbConnection : IDisposable
    {
        internal readonly SQLiteConnection Inner;
        private readonly string path;
        private bool disposed;

        /// <summary>Takes a Jet connection string such as "provider=Microsoft.JET.OLEDB.4.0;Data Source=&lt;path&gt;".</summary>
        public OleDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
            var parsed = new DbConnectionStringBuilder { ConnectionString = connectionString };
            path = parsed.TryGetValue("Data Source", out object ds) ? ds as string : null;
            if (string.IsNullOrWhiteSpace(path))
                throw new ArgumentException("Connection string has no Data Source: " + connectionString);
            // The Provider keyword is ignored here and every command's text runs as SQLite SQL,
            // not Jet SQL; FailIfMissing stops SQLite from creating an empty file at the path.
            Inner = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = path, FailIfMissing = true }.ToString());
        }

        public string ConnectionString { get; }

        public ConnectionState State => disposed ? ConnectionState.Closed : Inner.State;

        /// <summary>Fails if the file does not exist (never creates one).</summary>
        public void Open()
        {
            // A missing file gives a FileNotFoundException here, where the Jet provider raises an
            // OleDbException.
            if (!File.Exists(path))
                throw new FileNotFoundException("Could not find file '" + path + "'.", path);
            Inner.Open();
        }

        public void Close() => Inner.Close();

        public void Dispose()
        {
            disposed = true;
            Inner.Dispose();
        }
    }

    public sealed class OleDbCommand : IDisposable
    {
        private readonly SQLiteCommand inner;

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            inner = new SQLiteCommand(cmdText, connection.Inner);
        }

        public OleDbDataReader ExecuteReader() => new OleDbDataReader(inner.ExecuteReader());

        public object ExecuteScalar() => inner.ExecuteScalar();

        public int ExecuteNonQuery() => inner.ExecuteNonQuery();

        /// <summary>An open reader from ExecuteReader stays usable (SQLite defers the command's disposal).</summary>
        public void Dispose() => inner.Dispose();
    }

    public sealed class OleDbDataAdapter : IDisposable
    {
        private readonly SQLiteDataAdapter inner;

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            inner = new SQLiteDataAdapter(selectCommandText, selectConnection.Inner);
        }

        public int Fill(DataTable dataTable) => inner.Fill(dataTable);

        public int Fill(DataSet dataSet) => inner.Fill(dataSet);

        public void Dispose() => inner.Dispose();
    }

    public sealed class OleDbDataReader : IDisposable
    {
        private readonly SQLiteDataReader inner;

        internal OleDbDataReader(SQLiteDataReader reader)
        {
            inner = reader;
        }

        public bool HasRows => inner.HasRows;
        public int FieldCount => inner.FieldCount;
        public bool IsClosed => inner.IsClosed;
        public object this[int ordinal] => inner[ordinal];
        public object this[string name] => inner[name];

        public bool Read() => inner.Read();
        public string GetName(int ordinal) => inner.GetName(ordinal);
        public object GetValue(int ordinal) => inner.GetValue(ordinal);
        public bool IsDBNull(int ordinal) => inner.IsDBNull(ordinal);
        public void Close() => inner.Close();
        public void Dispose() => inner.Dispose();
    }
}
