// Stand-in for Microsoft SQL Server, compiled into a program off Windows only (SqlServer.props).
// The "server" is a folder of SQLite files <database, lower-case>.mdf: $MSSQL_STANDIN_DIR, or else
// the connection string's Data Source when it is an absolute path, or else
// ~/.sqlserver-standin/<Data Source, lower-case, other characters than letters, digits, . and - as _>.
// The connection's Initial Catalog (or USE) picks the current database; "master" is an empty
// in-memory database. The T-SQL that the programs send is run for real: the statements about
// databases here, everything else on SQLite after the rewrites below. The OLE DB classes
// (OleDb.cs) and the Entity Framework provider (EntityFramework.cs) both run their commands
// through Session.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// Turns T-SQL batches into work on SQLite files. Session splits each batch at the statements
    /// DatabaseStatement matches, handles those itself on the folder's .mdf files, and sends the
    /// text between them through Rewrite. Rewrite hides literals and comments, applies the regex
    /// Rules, collations and TOP-to-LIMIT moves, then restores the literals. Bind converts
    /// parameter values, and SERVERPROPERTY calls become parameters that Command fills in. Use
    /// swaps the open connection, so the statements after a USE run in the database it names.
    /// </summary>
    public static class Server
    {
        /// <summary>The server's collation (SERVERPROPERTY('Collation')): $MSSQL_STANDIN_COLLATION, by default SQL Server's.</summary>
        public static string Collation => Environment.GetEnvironmentVariable("MSSQL_STANDIN_COLLATION") ?? "SQL_Latin1_General_CP1_CI_AS";

        public static string Value(DbConnectionStringBuilder b, params string[] keys) =>
            keys.Where(b.ContainsKey).Select(k => b[k].ToString()).FirstOrDefault();

        /// <summary>Folder that holds the databases of the server a connection string names.</summary>
        public static string Folder(DbConnectionStringBuilder b)
        {
            string dir = Environment.GetEnvironmentVariable("MSSQL_STANDIN_DIR"), source = Value(b, "Data Source", "Server") ?? "local";
            if (string.IsNullOrEmpty(dir))
                dir = Path.IsPathRooted(source) ? source : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                    ".sqlserver-standin", Regex.Replace(source.ToLowerInvariant(), @"[^\w.-]", "_"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        static Regex R(string pattern) => new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline);

        const string Name = @"(\[(?:[^\]]|\]\])+\]|\w+)";
        /// <summary>Statements about databases, each on lines of its own.</summary>
        internal static readonly Regex DatabaseStatement = R(@"^[ \t]*(?:USE[ \t]+(?<use>" + Name + @")|(?<ifnew>IF[ \t]+DB_ID[ \t]*\([ \t]*N?'(?:[^']|'')*'[ \t]*\)[ \t]+IS[ \t]+NULL[ \t]+)?CREATE[ \t]+DATABASE[ \t]+(?<create>" + Name +
            @")|ALTER[ \t]+DATABASE[ \t]+(?<alter>" + Name + @")[ \t]+(?:SET[ \t]+AUTO_SHRINK[ \t]+(?<shrink>ON|OFF)|COLLATE[ \t]+(?<collate>\w+))|DROP[ \t]+DATABASE[ \t]+(?<drop>" + Name + @"))[ \t]*;?[ \t\r]*$");

        internal static string Unquote(string name) => name.StartsWith("[") ? name.Substring(1, name.Length - 2).Replace("]]", "]") : name;

        static readonly (Regex, string)[] Rules =
        {
            (R(@"^[ \t]*SET[ \t]+(ANSI_\w+|QUOTED_IDENTIFIER|NOCOUNT)[ \t]+(ON|OFF)[ \t]*;?[ \t\r]*$"), ""),
            (R(@"(\[dbo\]|\bdbo)\."), ""),
            (R(@"\binsert\s+(?!into\b)"), "insert into "),
            (R(@"(?<!\bon\s+)\bdelete\s+(?!from\b)"), "delete from "),
            (R(@"\bCOUNT_BIG\s*\("), "COUNT("),
            (R(@"\bcast\s*\(\s*(\x01\d+\x02)\s+as\s+uniqueidentifier\s*\)"), "lower($1)"),
            (R(@"\bconvert\s*\(\s*datetime2?\s*,\s*(\x01\d+\x02)\s*,\s*121\s*\)"), "$1"),
            (R(@"\(\s*max\s*\)"), ""),
            (R(@"\b(NON)?CLUSTERED\b"), ""),
            (R(@"\b(TEXTIMAGE_)?ON\s+\[PRIMARY\]"), ""),
            (R(@"\bWITH\s*\(\s*(PAD_INDEX|STATISTICS_NORECOMPUTE|IGNORE_DUP_KEY|ALLOW_\w+|FILLFACTOR)\b[^)]*\)"), ""),
            (R(@"\[?\b(big|small|tiny)?int\]?\s+IDENTITY\s*(\(\s*\d+\s*,\s*\d+\s*\))?"), "INTEGER"),
            (R(@"\b(GETDATE|SysDateTime)\s*\(\s*\)"), "strftime('%Y-%m-%d %H:%M:%f','now','localtime')"),
            (R(@"@@ROWCOUNT"), "changes()"),
            (R(@"\bscope_identity\s*\(\s*\)"), "last_insert_rowid()"),
            (R(@"\s+(?=select\b[^;]*changes\(\))"), ";\n"),
            (R(@"^(?=[ \t]*(CREATE|INSERT|ALTER|DROP|UPDATE|DELETE)\b)"), ";"),
            (R(@"\bCOLLATE\s+\w+_CS_\w*"), "COLLATE BINARY"),
            (R(@"\bCOLLATE\s+(?!NOCASE\b|BINARY\b|RTRIM\b)\w+"), "COLLATE NOCASE"),
        };
        static readonly Regex TextType = R(@"(?<=[\w\]""]\s+)(\[?\bn?(?:var)?char\]?(?:\s*\(\s*\d+\s*\))?|\[?\bn?text\]?)(?!\s*COLLATE)(?=[\s,)])");
        // String literals (N'…' loses its N) and comments, kept out of the rewrites.
        static readonly Regex Literal = R(@"--[^\n]*|(?:(?<!\w)N)?('(?:[^']|'')*')");
        static readonly Regex Top = R(@"\bTOP\s*(?:\(\s*([^)]+?)\s*\)|(\d+))\s*");

        /// <summary>T-SQL rewritten for SQLite.</summary>
        public static string Rewrite(string sql)
        {
            var literals = new List<string>();
            sql = R(@"\bSERVERPROPERTY\s*\(\s*N?'(\w+)'\s*\)").Replace(sql, "@__server_$1");
            sql = Literal.Replace(sql, m =>
            {
                literals.Add(m.Groups[1].Success ? m.Groups[1].Value : m.Value);
                return "\x01" + (literals.Count - 1) + "\x02";
            });
            foreach (var (rx, to) in Rules)
                sql = rx.Replace(sql, to);
            if (R(@"\bCREATE\s+TABLE\b").IsMatch(sql))   // SQL Server compares text case-insensitively
                sql = TextType.Replace(sql, "$1 COLLATE NOCASE");
            for (Match m; (m = Top.Match(sql)).Success;)
            {
                int i = m.Index + m.Length, depth = 0;
                for (; i < sql.Length && !(sql[i] == ';' && depth == 0); i++)
                    if (sql[i] == '(') depth++;
                    else if (sql[i] == ')' && --depth < 0) break;
                sql = sql.Substring(0, m.Index) + sql.Substring(m.Index + m.Length, i - m.Index - m.Length) + " LIMIT " + (m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value) + " " + sql.Substring(i);
            }
            return Regex.Replace(sql, @"\x01(\d+)\x02", m => literals[int.Parse(m.Groups[1].Value)]);
        }

        /// <summary>A value as SQLite should keep it so that comparisons hold.</summary>
        public static object Bind(object v) =>
            v == null ? DBNull.Value : v is Guid g ? g.ToString() : v is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss.fffffff") :
            v is bool b ? (b ? 1L : 0L) : v is decimal m ? (object)(double)m : v;
    }

    /// <summary>An open connection to the server: the current database and the SQLite connection to it.</summary>
    public sealed class Session : IDisposable
    {
        readonly string folder;
        public SqliteConnection Db { get; private set; }
        public string Database { get; private set; }

        public Session(string connectionString)
        {
            var b = new DbConnectionStringBuilder { ConnectionString = connectionString };
            folder = Server.Folder(b);
            string catalog = Server.Value(b, "Initial Catalog", "Database");
            if (!string.IsNullOrEmpty(catalog) && !File.Exists(FileOf(catalog)))
                throw new InvalidOperationException($"Cannot open database \"{catalog}\" requested by the login. The login failed.");
            Use(string.IsNullOrEmpty(catalog) ? "master" : catalog);
        }

        string FileOf(string name) => Path.Combine(folder, name.ToLowerInvariant() + ".mdf");

        static SqliteConnection Open(string file)
        {
            var c = new SqliteConnection("Data Source=" + file);
            c.Open();
            using (var cmd = c.CreateCommand())
            {
                cmd.CommandText = "PRAGMA foreign_keys = ON";
                cmd.ExecuteNonQuery();
            }
            return c;
        }

        string Existing(string name) => File.Exists(FileOf(name)) ? FileOf(name) :
            throw new InvalidOperationException($"Database '{name}' does not exist. Make sure that the name is entered correctly.");

        public void Use(string name)
        {
            // SQL Server's master keeps system catalogs and persists. Here master is a new, empty
            // in-memory database each time it is used, so nothing created in it survives a later
            // USE or the end of the session.
            var db = Open(string.Equals(name, "master", StringComparison.OrdinalIgnoreCase) ? ":memory:" : Existing(name));
            Db?.Dispose();
            Db = db;
            Database = name;
        }

        /// <summary>Runs a batch; returns the command of its last statement for a reader, or else the count of rows changed.</summary>
        public object Execute(string batch, IEnumerable<DbParameter> parameters, bool reader)
        {
            int changed = 0, at = 0;
            foreach (Match m in Server.DatabaseStatement.Matches(batch))
            {
                changed += NonQuery(batch.Substring(at, m.Index - at), parameters);
                DatabaseStatement(m);
                at = m.Index + m.Length;
            }
            string rest = batch.Substring(at);
            return reader ? Command(rest, parameters) : (object)(changed + NonQuery(rest, parameters));
        }

        int NonQuery(string sql, IEnumerable<DbParameter> parameters)
        {
            if (Regex.Replace(Server.Rewrite(sql), @"--[^\n]*|[\s;]", "").Length == 0)
                return 0;
            using (var cmd = Command(sql, parameters))
                return cmd.ExecuteNonQuery();
        }

        SqliteCommand Command(string sql, IEnumerable<DbParameter> parameters)
        {
            var cmd = Db.CreateCommand();
            cmd.CommandText = Server.Rewrite(sql);
            foreach (var p in parameters)
                cmd.Parameters.Add(new SqliteParameter("@" + p.ParameterName.TrimStart('@'), Server.Bind(p.Value)));
            foreach (Match m in Regex.Matches(cmd.CommandText, @"@__server_(\w+)"))
                if (!cmd.Parameters.Contains(m.Value))
                    cmd.Parameters.Add(new SqliteParameter(m.Value, m.Groups[1].Value.Equals("Collation", StringComparison.OrdinalIgnoreCase) ? Server.Collation : null));
            return cmd;
        }

        void DatabaseStatement(Match m)
        {
            if (m.Groups["use"].Success)
                Use(Server.Unquote(m.Groups["use"].Value));
            else if (m.Groups["create"].Success)
            {
                string name = Server.Unquote(m.Groups["create"].Value);
                if (File.Exists(FileOf(name)) && !m.Groups["ifnew"].Success)
                    throw new InvalidOperationException($"Database '{name}' already exists. Choose a different database name.");
                if (!File.Exists(FileOf(name)))
                    Open(FileOf(name)).Dispose();
            }
            else if (m.Groups["shrink"].Success)
                using (var c = Open(Existing(Server.Unquote(m.Groups["alter"].Value))))
                using (var cmd = c.CreateCommand())
                {
                    // SQL Server only sets the option and shrinks the files later in the
                    // background. Here the setting switches SQLite's auto_vacuum and compacts the
                    // file at once.
                    cmd.CommandText = $"PRAGMA auto_vacuum = {(m.Groups["shrink"].Value.ToUpperInvariant() == "ON" ? "FULL" : "NONE")}; VACUUM";
                    cmd.ExecuteNonQuery();
                }
            else if (m.Groups["collate"].Success)
                File.WriteAllText(Existing(Server.Unquote(m.Groups["alter"].Value)) + ".collation", m.Groups["collate"].Value);
            else
            {
                string name = Server.Unquote(m.Groups["drop"].Value);
                if (!File.Exists(FileOf(name)))
                    throw new InvalidOperationException($"Cannot drop the database '{name}', because it does not exist or you do not have permission.");
                foreach (string f in new[] { "", ".collation", "-journal" })
                    File.Delete(FileOf(name) + f);
            }
        }

        public void Dispose() => Db?.Dispose();
    }
}
