// Stands in for Community.CsharpSqlite.SQLiteClient (the managed SQLite client, not served): the members
// BriviTor calls, handed on to Mono.Data.Sqlite. As that client did, INTEGER/INT columns read as int when
// the value fits, and running a command again closes the reader it gave before.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using M = Mono.Data.Sqlite;

namespace Community.CsharpSqlite.SQLiteClient
{
    public class SqliteConnection : IDisposable
    {
        internal readonly M.SqliteConnection Inner;

        public SqliteConnection(string connectionString) { Inner = new M.SqliteConnection(connectionString); }

        public ConnectionState State => Inner.State;
        public void Open() => Inner.Open();
        public void Close() => Inner.Close();
        public SqliteCommand CreateCommand() => new SqliteCommand(null, this);
        public void Dispose() => Inner.Dispose();
    }

    public class SqliteParameter : DbParameter
    {
        internal readonly M.SqliteParameter Inner;

        public SqliteParameter() { Inner = new M.SqliteParameter(); }
        public SqliteParameter(string name, DbType type) { Inner = new M.SqliteParameter(name, type); }

        public override DbType DbType { get => Inner.DbType; set => Inner.DbType = value; }
        public override ParameterDirection Direction { get => Inner.Direction; set => Inner.Direction = value; }
        public override bool IsNullable { get => Inner.IsNullable; set => Inner.IsNullable = value; }
        public override string ParameterName { get => Inner.ParameterName; set => Inner.ParameterName = value; }
        public override int Size { get => Inner.Size; set => Inner.Size = value; }
        public override string SourceColumn { get => Inner.SourceColumn; set => Inner.SourceColumn = value; }
        public override bool SourceColumnNullMapping { get => Inner.SourceColumnNullMapping; set => Inner.SourceColumnNullMapping = value; }
        public override object Value { get => Inner.Value; set => Inner.Value = value; }
        public override void ResetDbType() => Inner.ResetDbType();
    }

    public class SqliteParameterCollection : List<DbParameter>
    {
        public DbParameter this[string name] => Find(p => p.ParameterName == name);
    }

    public class SqliteCommand : IDisposable
    {
        readonly M.SqliteCommand inner = new M.SqliteCommand();
        SqliteDataReader last;

        public SqliteCommand(string commandText, SqliteConnection connection)
        {
            inner.Connection = connection.Inner;
            CommandText = commandText;
        }

        public string CommandText
        {
            get => inner.CommandText;
            set { CloseLast(); inner.CommandText = value; }
        }

        public SqliteParameterCollection Parameters { get; } = new SqliteParameterCollection();

        public DbParameter CreateParameter() => new SqliteParameter();

        public int ExecuteNonQuery() { Bind(); return inner.ExecuteNonQuery(); }

        public object ExecuteScalar() { Bind(); return inner.ExecuteScalar(); }

        public SqliteDataReader ExecuteReader() { Bind(); return last = new SqliteDataReader(inner.ExecuteReader()); }

        void Bind()
        {
            CloseLast();
            inner.Parameters.Clear();
            foreach (DbParameter p in Parameters)
                inner.Parameters.Add(((SqliteParameter)p).Inner);
        }

        void CloseLast()
        {
            last?.Close();
            last = null;
        }

        public void Dispose() { CloseLast(); inner.Dispose(); }
    }

    public class SqliteDataReader
    {
        readonly M.SqliteDataReader inner;

        internal SqliteDataReader(M.SqliteDataReader reader) { inner = reader; }

        public int FieldCount => inner.FieldCount;
        public bool HasRows => inner.HasRows;
        public bool Read() => inner.Read();
        public void Close() => inner.Close();
        public string GetName(int i) => inner.GetName(i);
        public string GetDataTypeName(int i) => inner.GetDataTypeName(i);
        public object this[int i] => GetValue(i);
        public object this[string name] => GetValue(inner.GetOrdinal(name));

        public object GetValue(int i)
        {
            object v = inner.GetValue(i);
            string type = inner.GetDataTypeName(i).ToUpperInvariant();
            if (v is long l && (type == "INT" || type == "INTEGER") && l >= int.MinValue && l <= int.MaxValue)
                return (int)l;
            return v;
        }

        public int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++) values[i] = GetValue(i);
            return n;
        }
    }
}
