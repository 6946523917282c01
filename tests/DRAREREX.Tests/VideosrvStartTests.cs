/*
 * Starts the videosrv_e program as child processes against a freshly prepared private run and
 * checks how it starts up. Each test first calls Prepare, which runs the bash preparation script
 * through the same App wrapper and requires it to exit within 300 seconds after printing
 * "Prepared:". App passes the run root and its sql folder through environment variables, gathers
 * stdout and stderr into one buffer, and offers polling waits. Disposing an App kills the process
 * if it is still running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;
using Xunit;

namespace DRAREREX.Tests
{
    /// <summary>
    /// videosrv_e.exe started as the README starts it (under mono, on this display), after
    /// stubs/prepare-run.sh has prepared a private run: registry, folders, databases.
    /// </summary>
    public class VideosrvStartTests
    {
        private static string Exe => Path.Combine(ProgramRun.OutputOf("DRAREREX.videosrv_e"), "videosrv_e.exe");

        private sealed class App : IDisposable
        {
            private readonly Process _process;
            /// <summary>
            /// Lines are appended from the process event threads while tests read Output, so both
            /// sides lock this builder.
            /// </summary>
            private readonly StringBuilder _output = new StringBuilder();
            public string Output { get { lock (_output) return _output.ToString(); } }

            public App(ProgramRun run, string program, params string[] args)
            {
                // Each argument is wrapped in double quotes and joined with spaces, so an argument
                // such as a b is passed as "a b".
                var info = run.StartInfo(program, string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")));
                info.EnvironmentVariables["RUN_ROOT"] = run.Root;
                info.EnvironmentVariables["MSSQL_STANDIN_DIR"] = Path.Combine(run.Root, "sql");
                info.EnvironmentVariables["MONO_IOMAP"] = "all";
                // Takes the name of the folder one level above the path OutputOf returns for an
                // empty name.
                info.EnvironmentVariables["CONFIGURATION"] = new DirectoryInfo(ProgramRun.OutputOf("")).Parent.Name;
                _process = Process.Start(info);
                // Both streams share this handler, so stdout and stderr lines are interleaved in
                // the order they arrive. The null Data at the end of a stream adds an empty line.
                DataReceivedEventHandler add = (s, e) => { lock (_output) _output.AppendLine(e.Data); };
                _process.OutputDataReceived += add;
                _process.ErrorDataReceived += add;
                // The handlers only receive data after asynchronous reading starts, so these calls
                // must follow the subscriptions.
                _process.BeginOutputReadLine();
                _process.BeginErrorReadLine();
            }

            public bool WaitFor(string text, int seconds = 120)
            {
                // Polls every 200 ms and stops when the text appears, the time runs out or the
                // process exits.
                for (var sw = Stopwatch.StartNew(); sw.Elapsed.TotalSeconds < seconds && !_process.HasExited; Thread.Sleep(200))
                    if (Output.Contains(text))
                        return true;
                // A last check catches output that arrived during the final sleep or just before
                // the process exited.
                return Output.Contains(text);
            }

            public bool Exited(int seconds)
            {
                // With zero seconds this only checks whether the process has already exited, and
                // it does not block.
                if (!_process.WaitForExit(seconds * 1000))
                    return false;
                _process.WaitForExit(); // the rest of the output
                return true;
            }

            public void Dispose()
            {
                // Waiting after Kill makes sure the process is gone before the run folder is
                // disposed.
                if (!_process.HasExited)
                    _process.Kill();
                _process.WaitForExit();
            }
        }

        private static ProgramRun Prepare()
        {
            var run = new ProgramRun();
            using (var prepare = new App(run, "bash", Path.Combine(ProgramRun.RepoRoot, "stubs", "prepare-run.sh")))
                Assert.True(prepare.Exited(300) && prepare.Output.Contains("Prepared:"), prepare.Output);
            return run;
        }

        [Fact]
        public void StartConnectsAndCreatesThisMachinesClientRowAndASecondCopyExits()
        {
            using (var run = Prepare())
            using (var app = new App(run, "mono", Exe))
            {
                Assert.True(app.WaitFor(" is ready"), app.Output);
                Assert.Contains("Base software DB connected: True", app.Output);
                using (var db = new SqliteConnection("Data Source=" + Path.Combine(run.Root, "sql", "monitorsstv.mdf")))
                using (var cmd = new SqliteCommand("SELECT ClientID, DestIP, DestPort, DurationMax FROM DlClients", db))
                {
                    db.Open();
                    using (var row = cmd.ExecuteReader())
                    {
                        Assert.True(row.Read());
                        // The ClientID from the single row must appear in the log, ignoring case.
                        Assert.Contains("Client " + row.GetString(0) + " is ready", app.Output, StringComparison.OrdinalIgnoreCase);
                        Assert.Equal("127.0.0.1", row.GetString(1).Trim());
                        Assert.Equal(7755, row.GetInt32(2));
                        Assert.Equal(120, row.GetInt32(3));
                        // Exactly one client row is expected.
                        Assert.False(row.Read());
                    }
                }

                // The first copy is still running, so this one must hit the single-instance check
                // and exit within 30 seconds.
                using (var second = new App(run, "mono", Exe))
                {
                    Assert.True(second.Exited(30), second.Output);
                    Assert.Contains("There is an instance of this app, exit.", second.Output);
                }
            }
        }

        [Fact]
        public void WithoutTheResourcesDllAnErrorBoxIsShownAndTheProgramExitsBeforeTheSingleInstanceCheck()
        {
            using (var run = Prepare())
            {
                File.Delete(Path.Combine(run.Root, "intellect", "Languages", "ru", "videosrv_e.resources.dll"));
                // the check comes before the single-instance mutex: a second copy meets it too
                using (var app = new App(run, "mono", Exe))
                using (var second = new App(run, "mono", Exe))
                {
                    Assert.True(app.WaitFor("Resource file not found"), app.Output);
                    Assert.True(second.WaitFor("Resource file not found"), second.Output);
                    // each shows its error box (caption from the exe's own resources) and exits once it is answered
                    for (int i = 0; i < 60 && !(app.Exited(0) && second.Exited(0)); i++, Thread.Sleep(500))
                    {
                        ProgramRun.AnswerBoxes("^MES_ERROR_CAPTION$");
                    }
                    // Checked again after the loop because the loop can also end by running out of
                    // tries.
                    Assert.True(app.Exited(0) && second.Exited(0), app.Output + second.Output);
                }
            }
        }
    }
}
