/*
 * Runs update_database.exe as a child process of a ProgramRun, with its connection strings written
 * to that run's registry beforehand, and checks the exit code, the lines the run added to the
 * program's log and the database it leaves behind. Seed writes a connection string and returns the
 * database file's path, RunLogged runs the program and returns only that run's log text, and
 * Tables lists the tables by opening the database file with SQLite. The last test then opens the
 * created database through videosrv_e's Entity Framework model and checks insert, query, update
 * and delete.
 */
using System;
using System.Data.EntityClient;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EntityModelCodeGenerator;
using Mono.Data.Sqlite;
using Xunit;

namespace DRAREREX.Tests
{
    /// <summary>update_database.exe under mono on the SQL Server stand-in, and videosrv_e's model on the database it creates.</summary>
    public class UpdateDatabaseTests
    {
        /// <summary>
        /// The program writes its log next to itself, with the extension changed to .log, and all
        /// tests share that file.
        /// </summary>
        private static string Exe => Path.Combine(ProgramRun.OutputOf("update_database"), "update_database.exe");
        private static string Log => Path.ChangeExtension(Exe, "log");
        private static string Schema => Path.Combine(ProgramRun.RepoRoot, "DRAREREX.videosrv_e", "sql", "MonitorSSTV.sql");

        /// <summary>Stores the connection string <paramref name="name"/> where cs.dll reads it; returns the database file.</summary>
        private static string Seed(ProgramRun run, string name, string dataSource, string catalog)
        {
            // The name is the value's name under the key, and the program is started with the same
            // name to pick this string.
            run.SetLocalMachineValues(@"SOFTWARE\DRAREREX\Intellect\DB", name,
                $"Provider=SQLOLEDB.1;Integrated Security=SSPI;Persist Security Info=False;Initial Catalog={catalog};Data Source={dataSource}");
            // The catalog is lowercased for the file name, so "MonitorSSTV_Test" is looked for as
            // monitorsstv_test.mdf under the run's home folder.
            return Path.Combine(run.Home, ".sqlserver-standin", "127.0.0.1_sqlexpress", catalog.ToLowerInvariant() + ".mdf");
        }

        /// <summary>The log lines that this run appended.</summary>
        private static string RunLogged(ProgramRun run, out int exitCode, params string[] args)
        {
            // The log is appended to across runs and tests, so its length before the run is the
            // offset where this run's lines begin: a 4000-byte log makes the read start at byte
            // 4000, and a missing log starts at 0.
            long start = File.Exists(Log) ? new FileInfo(Log).Length : 0;
            exitCode = run.Run(Exe, args).ExitCode;
            // ReadWrite sharing lets the file be opened even if another handle still holds it for
            // writing.
            using (var f = new FileStream(Log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                f.Seek(start, SeekOrigin.Begin);
                return new StreamReader(f).ReadToEnd();
            }
        }

        private static string[] Tables(string file)
        {
            using (var c = new SqliteConnection("Data Source=" + file))
            {
                c.Open();
                var cmd = c.CreateCommand();
                cmd.CommandText = "SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name";
                using (var r = cmd.ExecuteReader())
                    return Enumerable.Range(0, 100).TakeWhile(_ => r.Read()).Select(_ => r.GetString(0)).ToArray();
            }
        }

        /// <summary>
        /// The usage box blocks the program until it is answered, so a background task answers it
        /// while Run waits for the exit.
        /// </summary>
        [Fact]
        public async Task WithoutArgumentsShowsTheUsageBoxAndExits101()
        {
            // The box waits for a click: Enter is sent to it under Xvfb (xdotool).
            var answered = Task.Run(() =>
            {
                // It polls every 200 ms for up to 300 tries, about one minute, and reports whether
                // a window titled exactly "Warning" was answered.
                for (int i = 0; i < 300; i++, Thread.Sleep(200))
                {
                    if (ProgramRun.AnswerBoxes("^Warning$"))
                        return true;
                }
                return false;
            });
            using (var run = new ProgramRun())
            {
                // Only a connection name and no script is given, which the program answers with
                // the box and exit code 101.
                var result = run.Run(Exe, "data");
                Assert.True(result.ExitCode == 101, result.ExitCode + ": " + result.Err);
            }
            Assert.True(await answered);
        }

        [Fact]
        public void ScriptCreatesTheDatabaseAndItsTablesThenDeleteDropsIt()
        {
            using (var run = new ProgramRun())
            {
                string file = Seed(run, "monitorsstv", @"127.0.0.1\SQLEXPRESS", "MonitorSSTV_Test");
                string log = RunLogged(run, out int exitCode, "monitorsstv", Schema);
                Assert.True(exitCode == 0, log);
                Assert.Contains("SQL : IF DB_ID (N'MonitorSSTV_Test') IS NULL CREATE DATABASE [MonitorSSTV_Test]", log);
                Assert.Contains("SQL : ALTER DATABASE [MonitorSSTV_Test] SET AUTO_SHRINK ON", log);
                Assert.DoesNotContain("COLLATE", log);
                Assert.EndsWith("Finish!", log.Trim());
                // SQLite compares names byte by byte, so the capitalized Dl tables sort before the
                // lowercase ones.
                Assert.Equal(new[] { "DlClients", "DlSearches", "DlTasks", "atm_ignore", "atm_list", "cam_info", "lookup_info", "operator_actions_info" }, Tables(file));

                // A failing batch (the tables exist now): exit code 100, the cause in the log.
                log = RunLogged(run, out exitCode, "monitorsstv", Schema);
                Assert.Equal(100, exitCode);
                Assert.Contains("Error Message : ", log);
                Assert.Contains("already exists", log);

                // --delete drops the catalog named in the seeded string, and the database file
                // goes with it.
                log = RunLogged(run, out exitCode, "monitorsstv", "--delete");
                Assert.True(exitCode == 0, log);
                Assert.Contains("DROP DATABASE [MonitorSSTV_Test]", log);
                Assert.False(File.Exists(file));
            }
        }

        [Fact]
        public void WithoutACatalogTheScriptRunsOnTheDefaultDatabaseAndThePasswordIsNotLogged()
        {
            using (var run = new ProgramRun())
            {
                // This string names no Initial Catalog and logs in with a user and password, so
                // the script runs on the server's default database.
                run.SetLocalMachineValues(@"SOFTWARE\DRAREREX\Intellect\DB", "data", "Provider=SQLOLEDB.1;User ID=sa;Password=Secret1;Data Source=127.0.0.1");
                string log = RunLogged(run, out int exitCode, "data", Schema);
                Assert.True(exitCode == 0, log);
                Assert.DoesNotContain("ALTER DATABASE", log);
                Assert.Contains("CREATE TABLE [DlClients]", log);
                // The password from the connection string must appear nowhere in the log.
                Assert.DoesNotContain("Secret1", log);
            }
        }

        [Fact]
        public void TurkishServerCollationIsChangedForTheDatabase()
        {
            using (var run = new ProgramRun())
            {
                Seed(run, "data", @"127.0.0.1\SQLEXPRESS", "Turkish");
                // The variable is set in this process and is seen by the child program the run
                // starts, which then reports a Turkish server collation.
                Environment.SetEnvironmentVariable("MSSQL_STANDIN_COLLATION", "Turkish_CI_AS");
                try
                {
                    string log = RunLogged(run, out int exitCode, "data", Schema);
                    Assert.True(exitCode == 0, log);
                    Assert.Contains("SQL : ALTER DATABASE [Turkish] COLLATE Latin1_General_100_CI_AS", log);
                }
                finally
                {
                    // Cleared in finally so later tests' programs never inherit it, even when an
                    // assertion above fails.
                    Environment.SetEnvironmentVariable("MSSQL_STANDIN_COLLATION", null);
                }
            }
        }

        [Fact]
        public void EntityFrameworkModelWorksOnTheCreatedDatabase()
        {
            using (var run = new ProgramRun())
            {
                // A rooted folder as Data Source puts the database in this run's folder; the same
                // folder goes to the EF connection below.
                string folder = Path.Combine(run.Root, "sql");
                Seed(run, "monitorsstv", folder, "MonitorSSTV");
                Assert.Equal(0, run.Run(Exe, "monitorsstv", Schema).ExitCode);
                string connection = new EntityConnectionStringBuilder
                {
                    Provider = "System.Data.SqlClient",
                    ProviderConnectionString = $"Data Source={folder};Initial Catalog=MonitorSSTV;Integrated Security=True",
                    Metadata = "res://*/",
                }.ToString();
                var client = Guid.NewGuid();
                // The three tasks are created 0, 1 and 2 minutes after this time, so the filter
                // CreatedAt > start leaves T1 and T2.
                var start = new DateTime(2024, 5, 1, 10, 0, 0);
                using (var db = new MonitorSSTVEntities(new EntityConnection(connection)))
                {
                    db.DlClients.AddObject(new DlClients { ClientID = client, ClientMAC = "00AABB", DurationMax = 60 });
                    for (int i = 0; i < 3; i++)
                        db.DlTasks.AddObject(new DlTasks { TaskID = Guid.NewGuid(), ClientID = client, AtmID = "T" + i, CreatedAt = start.AddMinutes(i), ShouldStartAt = start, CameraTime = start, FramesCount = i });
                    db.SaveChanges();
                }
                // A fresh context for each step makes the reads come from the database and not
                // from a context's cache of its own objects.
                using (var db = new MonitorSSTVEntities(new EntityConnection(connection)))
                {
                    // Newest first, at most two: T2, then T1.
                    var tasks = db.DlTasks.Where(t => t.ClientID == client && t.CreatedAt > start).OrderByDescending(t => t.CreatedAt).Take(2).ToList();
                    Assert.Equal(new[] { "T2", "T1" }, tasks.Select(t => t.AtmID));
                    Assert.Equal(start.AddMinutes(2), tasks[0].CreatedAt);
                    tasks[0].Status = 5;
                    db.DeleteObject(tasks[1]);
                    db.SaveChanges();
                }
                using (var db = new MonitorSSTVEntities(new EntityConnection(connection)))
                {
                    // AsEnumerable moves the string join into memory; T1 was deleted and T2 got
                    // status 5 in the step above.
                    Assert.Equal(new[] { "T0:0", "T2:5" }, db.DlTasks.OrderBy(t => t.AtmID).AsEnumerable().Select(t => t.AtmID + ":" + t.Status));
                    // The row was stored as "00AABB", so finding it with "00aabb" shows that the
                    // database compares this column without regard to case.
                    Assert.Equal(client, db.DlClients.First(c => c.ClientMAC == "00aabb").ClientID);
                }
            }
        }
    }
}
