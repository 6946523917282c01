// Stand-in for SQL Server's client classes (the OLE DB provider's, and SqlClient's under Entity
// Framework), off Windows only: a connection is a Session of the SQLite-backed server (Server.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public class StandInConnection : DbConnection
    {
        internal Session Session;

        public StandInConnection() { }
        public StandInConnection(string connectionString) { ConnectionString = connectionString; }

        public override string ConnectionString { get; set; }
        public override string Database => Session?.Database;
        public override string DataSource => Server.Value(new DbConnectionStringBuilder { ConnectionString = ConnectionString }, "Data Source", "Server");
        /// <summary>
        /// This stub returns a fixed string, whereas SqlConnection reports the version of the
        /// server it is connected to.
        /// </summary>
        public override string ServerVersion => "10.50.1600";
        public override ConnectionState State => Session == null ? ConnectionState.Closed : ConnectionState.Open;
        protected override DbProviderFactory DbProviderFactory => SqlClientStandIn.Instance;

        public override void Open()
        {
            if (Session != null)
                throw new InvalidOperationException("The connection was not closed. The connection's current state is open.");
            Session = new Session(ConnectionString);
        }

        public override void Close()
        {
            Session?.Dispose();
            Session = null;
        }

        /// <summary>
        /// In this stub, calling this on a closed connection fails with a NullReferenceException
        /// from the null Session, whereas SqlConnection throws InvalidOperationException. The same
        /// holds for BeginDbTransaction.
        /// </summary>
        public override void ChangeDatabase(string databaseName) => Session.Use(databaseName);
        protected override DbCommand CreateDbCommand() => new StandInCommand { Connection = this };
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => new StandInTransaction(this, Session.Db.BeginTransaction());
    }

    sealed class StandInTransaction : DbTransaction
    {
        readonly SqliteTransaction transaction;
        public StandInTransaction(DbConnection connection, SqliteTransaction transaction) { DbConnection = connection; this.transaction = transaction; }
        protected override DbConnection DbConnection { get; }
        /// <summary>
        /// This stub always reports Serializable whatever level was requested, whereas
        /// SqlTransaction reports the level passed to BeginTransaction.
        /// </summary>
        public override IsolationLevel IsolationLevel => IsolationLevel.Serializable;
        public override void Commit() => transaction.Commit();
        public override void Rollback() => transaction.Rollback();
    }

    public class StandInCommand : DbCommand
    {
        readonly ParameterList parameters = new ParameterList();
        /// <summary>CLR types of the result's columns, when known (Entity Framework): values are converted to them.</summary>
        internal Type[] ResultTypes;

        public StandInCommand() { }
        public StandInCommand(string commandText, DbConnection connection) { CommandText = commandText; Connection = connection; }

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbParameterCollection DbParameterCollection => parameters;
        protected override DbTransaction DbTransaction { get; set; }
        /// <summary>
        /// Cancel and Prepare do nothing in this stub, whereas SqlCommand.Cancel tries to stop a
        /// running command.
        /// </summary>
        public override void Cancel() { }
        public override void Prepare() { }
        /// <summary>
        /// This stub hands out SqliteParameter objects, not SqlParameter.
        /// </summary>
        protected override DbParameter CreateDbParameter() => new SqliteParameter();

        Session Session => ((StandInConnection)Connection)?.Session ?? throw new InvalidOperationException("The command requires an open connection.");

        public override int ExecuteNonQuery() => (int)Session.Execute(CommandText, parameters.Items, false);

        public override object ExecuteScalar()
        {
            using (var reader = ExecuteReader())
                return reader.Read() ? reader.GetValue(0) : null;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            var command = (SqliteCommand)Session.Execute(CommandText, parameters.Items, true);
            return new StandInReader(command, command.ExecuteReader(), ResultTypes, behavior.HasFlag(CommandBehavior.CloseConnection) ? Connection : null);
        }
    }

    sealed class ParameterList : DbParameterCollection
    {
        readonly List<DbParameter> list = new List<DbParameter>();
        internal IEnumerable<DbParameter> Items => list;
        public override int Count => list.Count;
        public override object SyncRoot => list;
        public override int Add(object value) { list.Add((DbParameter)value); return list.Count - 1; }
        public override void AddRange(Array values) { foreach (object v in values) Add(v); }
        public override void Clear() => list.Clear();
        public override bool Contains(object value) => list.Contains(value);
        public override bool Contains(string value) => IndexOf(value) >= 0;
        public override void CopyTo(Array array, int index) => ((ICollection)list).CopyTo(array, index);
        public override IEnumerator GetEnumerator() => list.GetEnumerator();
        protected override DbParameter GetParameter(int index) => list[index];
        protected override DbParameter GetParameter(string name) => list[IndexOf(name)];
        public override int IndexOf(object value) => list.IndexOf((DbParameter)value);
        // Entity Framework looks parameters up by their names without '@'.
        public override int IndexOf(string name) => list.FindIndex(p => string.Equals(p.ParameterName.TrimStart('@'), name.TrimStart('@'), StringComparison.OrdinalIgnoreCase));
        public override void Insert(int index, object value) => list.Insert(index, (DbParameter)value);
        public override void Remove(object value) => list.Remove((DbParameter)value);
        public override void RemoveAt(int index) => list.RemoveAt(index);
        public override void RemoveAt(string name) => list.RemoveAt(IndexOf(name));
        protected override void SetParameter(int index, DbParameter value) => list[index] = value;
        protected override void SetParameter(string name, DbParameter value) => list[IndexOf(name)] = value;
    }

    /// <summary>SQLite's reader, with values converted to the CLR types expected, when known.</summary>
    sealed class StandInReader : DbDataReader
    {
        readonly SqliteCommand command;
        readonly SqliteDataReader reader;
        readonly Type[] types;
        readonly DbConnection closeWith;

        public StandInReader(SqliteCommand command, SqliteDataReader reader, Type[] types, DbConnection closeWith)
        {
            this.command = command; this.reader = reader; this.types = types; this.closeWith = closeWith;
        }

        public override object GetValue(int i)
        {
            object v = reader.GetValue(i);
            Type t = types == null || i >= types.Length ? null : types[i];
            if (v is DBNull || t == null || t.IsInstanceOfType(v))
                return v;
            if (t == typeof(Guid))
                return v is byte[] bytes ? new Guid(bytes) : new Guid(v.ToString());
            if (t == typeof(DateTime) && v is string s)
                return DateTime.Parse(s, CultureInfo.InvariantCulture);
            return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        }

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++)
                values[i] = GetValue(i);
            return n;
        }

        public override void Close()
        {
            reader.Close();
            command.Dispose();
            closeWith?.Close();
        }

        public override Type GetFieldType(int i) => types != null && i < types.Length ? types[i] : reader.GetFieldType(i);
        public override object this[int i] => GetValue(i);
        public override object this[string name] => GetValue(GetOrdinal(name));
        public override int Depth => 0;
        public override int FieldCount => reader.FieldCount;
        public override bool HasRows => reader.HasRows;
        public override bool IsClosed => reader.IsClosed;
        public override int RecordsAffected => reader.RecordsAffected;
        public override bool NextResult() => reader.NextResult();
        public override bool Read() => reader.Read();
        public override string GetName(int i) => reader.GetName(i);
        public override int GetOrdinal(string name) => reader.GetOrdinal(name);
        public override string GetDataTypeName(int i) => reader.GetDataTypeName(i);
        public override IEnumerator GetEnumerator() => new DbEnumerator(this);
        public override bool IsDBNull(int i) => reader.IsDBNull(i);
        public override bool GetBoolean(int i) => Convert.ToBoolean(GetValue(i));
        public override byte GetByte(int i) => Convert.ToByte(GetValue(i));
        public override char GetChar(int i) => Convert.ToChar(GetValue(i));
        public override DateTime GetDateTime(int i) => (DateTime)(types == null ? DateTime.Parse(reader.GetString(i), CultureInfo.InvariantCulture) : GetValue(i));
        public override decimal GetDecimal(int i) => Convert.ToDecimal(GetValue(i));
        public override double GetDouble(int i) => Convert.ToDouble(GetValue(i));
        public override float GetFloat(int i) => Convert.ToSingle(GetValue(i));
        public override Guid GetGuid(int i) => GetValue(i) is Guid g ? g : new Guid(GetValue(i).ToString());
        public override short GetInt16(int i) => Convert.ToInt16(GetValue(i));
        public override int GetInt32(int i) => Convert.ToInt32(GetValue(i));
        public override long GetInt64(int i) => Convert.ToInt64(GetValue(i));
        public override string GetString(int i) => (string)GetValue(i);
        public override long GetBytes(int i, long offset, byte[] buffer, int bufferOffset, int length) => reader.GetBytes(i, offset, buffer, bufferOffset, length);
        public override long GetChars(int i, long offset, char[] buffer, int bufferOffset, int length) => reader.GetChars(i, offset, buffer, bufferOffset, length);
    }
}
