// Stand-in for SQL Server's provider under Entity Framework (invariant name System.Data.SqlClient),
// compiled in off Windows only: Mono's SqlClientFactory offers no provider services. EF's own SQL
// Server provider services (in System.Data.Entity) still write the T-SQL; the commands run on the
// SQLite-backed server (Server.cs). A module initializer sets it up before Main, so that no product
// file names it.
using System;
using System.Data;
using System.Data.Common;
using System.Data.Common.CommandTrees;
using System.Data.Metadata.Edm;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Mono.Data.Sqlite;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute { }
}

namespace SqlServerStandIn
{
    public sealed class SqlClientStandIn : DbProviderFactory, IServiceProvider
    {
        public static readonly SqlClientStandIn Instance = new SqlClientStandIn();

        public override DbConnection CreateConnection() => new StandInConnection();
        public override DbCommand CreateCommand() => new StandInCommand();
        public override DbParameter CreateParameter() => new SqliteParameter();
        public object GetService(Type serviceType) => serviceType == typeof(DbProviderServices) ? ProviderServices.Instance : null;

        [ModuleInitializer]
        internal static void Register()
        {
            // Mono's System.Data.Entity lacks its schema resources: the build embeds them here,
            // taken from the NuGet package EntityFramework 6.4.4 (SqlServer.props).
            var self = typeof(SqlClientStandIn).Assembly;
            AppDomain.CurrentDomain.ResourceResolve += (sender, e) => self.GetManifestResourceInfo(e.Name) != null ? self : null;
            // The built-in row of System.Data.SqlClient wins over any app.config row: it is rewritten
            // once Entity Framework is loaded and the configuration can be read (not yet here in an exe).
            UseForSqlClientOnceReady(null);
            AppDomain.CurrentDomain.AssemblyLoad += (sender, e) => UseForSqlClientOnceReady(e.LoadedAssembly);
        }

        static bool registered;

        static void UseForSqlClientOnceReady(Assembly loaded)
        {
            if (registered || string.IsNullOrEmpty(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile) || loaded?.GetName().Name == "System.Data"
                || !AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == "System.Data.Entity"))
                return;
            registered = true;
            UseForSqlClient();
        }

        static void UseForSqlClient()
        {
            DbProviderFactories.GetFactoryClasses();
            var table = (DataTable)typeof(DbProviderFactories).GetField("_providerTable", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            table.Columns["AssemblyQualifiedName"].ReadOnly = false;
            table.Rows.Find("System.Data.SqlClient")["AssemblyQualifiedName"] = typeof(SqlClientStandIn).AssemblyQualifiedName;
        }
    }

    sealed class ProviderServices : DbProviderServices
    {
        internal static readonly ProviderServices Instance = new ProviderServices();
        static readonly DbProviderServices Sql = (DbProviderServices)typeof(DbProviderServices).Assembly
            .GetType("System.Data.SqlClient.SqlProviderServices").GetField("Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        protected override string GetDbProviderManifestToken(DbConnection connection) => "2008";
        protected override DbProviderManifest GetDbProviderManifest(string manifestToken) => Sql.GetProviderManifest(manifestToken);

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            TypeUsage result = (commandTree as DbQueryCommandTree)?.Query.ResultType ?? (commandTree as DbInsertCommandTree)?.Returning?.ResultType
                ?? (commandTree as DbUpdateCommandTree)?.Returning?.ResultType;
            if (result?.EdmType is CollectionType collection)
                result = collection.TypeUsage;
            return new Definition(Sql.CreateCommandDefinition(providerManifest, commandTree).CreateCommand(),
                (result?.EdmType as RowType)?.Properties.Select(p => (p.TypeUsage.EdmType as PrimitiveType)?.ClrEquivalentType).ToArray());
        }

        sealed class Definition : DbCommandDefinition
        {
            readonly DbCommand prototype;
            readonly Type[] types;

            public Definition(DbCommand prototype, Type[] types) { this.prototype = prototype; this.types = types; }

            public override DbCommand CreateCommand()
            {
                var command = new StandInCommand(prototype.CommandText, null) { ResultTypes = types };
                foreach (DbParameter p in prototype.Parameters)
                    command.Parameters.Add(new SqliteParameter(p.ParameterName, p.Value));
                return command;
            }
        }
    }
}
