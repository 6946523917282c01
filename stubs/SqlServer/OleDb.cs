// Stand-in for the .NET Framework's OLE DB classes (System.Data.OleDb; Mono has none), compiled in
// off Windows only in place of the framework's: they talk to the SQLite-backed SQL Server
// stand-in (Server.cs, Data.cs). Only the members that the programs call.
using System.Data.Common;
using SqlServerStandIn;

namespace System.Data.OleDb
{
    public sealed class OleDbConnectionStringBuilder : DbConnectionStringBuilder
    {
        public OleDbConnectionStringBuilder() { }
        public OleDbConnectionStringBuilder(string connectionString) { ConnectionString = connectionString; }
    }

    public sealed class OleDbConnection : StandInConnection
    {
        public OleDbConnection(string connectionString) : base(connectionString) { }
    }

    public sealed class OleDbCommand : StandInCommand
    {
        public OleDbCommand(string cmdText, OleDbConnection connection) : base(cmdText, connection) { }
    }
}
