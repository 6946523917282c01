/*
 * Hosts videosrv_e's own classes inside the test process, against a prepared run with its
 * registry, its SQLite-backed databases and a video server program on a free port, and checks how
 * download tasks, searches and the socket client behave. VideosrvRun builds that environment once
 * for the xUnit collection; it must set the registry path, rewrite the connection strings and wait
 * for the database before any test touches videosrv_e, because the environment variable is read
 * only once per process. Tests reach videosrv_e's internal classes by reflection through Get,
 * store tasks with the per-thread Context, run the BackgroundWorkers with RunToEnd and read the
 * stored outcome back after a refresh. The video server's console output is collected in
 * VHostOutput under a lock, because it is appended from the process's reader threads while tests
 * read it.
 */
using System;
using System.ComponentModel;
using System.Data.Objects;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading;
using DRAREREX.videosrv_e;
using DRAREREX.VideosrvLibrary;
using EntityModelCodeGenerator;
using Microsoft.Win32;
using Xunit;

namespace DRAREREX.Tests
{
    /// <summary>
    /// videosrv_e's classes in this process against the stand-ins: a run prepared by stubs/prepare-run.sh
    /// in a private folder (registry, SQLite databases), the video server stand-in started on a free port.
    /// Mono reads MONO_REGISTRY_PATH once, so every in-process test of videosrv_e shares this one run
    /// (the collection below).
    /// </summary>
    public sealed class VideosrvRun : IDisposable
    {
        /// <summary>
        /// Owns the run's folder and registry; Dispose releases it after the server process is
        /// stopped.
        /// </summary>
        public readonly ProgramRun Run = new ProgramRun();
        private readonly Process _vhost;
        public readonly StringBuilder VHostOutput = new StringBuilder();
        /// <summary>
        /// Internal types are looked up by name in the assembly that holds SearchWorker.
        /// </summary>
        public static readonly Assembly App = typeof(SearchWorker).Assembly;
        public string Export => Path.Combine(Run.Root, "export");
        public string Journal => Path.Combine(Run.Root, "journal.txt");

        /// <summary>
        /// The order matters: the run's files exist before the registry path points at them, and
        /// the database is reachable before the video server starts and tests run.
        /// </summary>
        public VideosrvRun()
        {
            string sql = Path.Combine(Run.Root, "sql");
            var prepare = Start("bash", Path.Combine(ProgramRun.RepoRoot, "stubs", "prepare-run.sh"), sql);
            // Both streams are read to the end before waiting, and their text is the assertion's
            // message if the script fails.
            string output = prepare.StandardOutput.ReadToEnd() + prepare.StandardError.ReadToEnd();
            prepare.WaitForExit();
            Assert.True(prepare.ExitCode == 0, output);
            // Must be set before videosrv_e first touches the registry, since the path is read
            // only once per process.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Run.Registry);
            // The port is stored as a string value, which AppSettings turns into the video server
            // address.
            string port = FreePort().ToString();
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\BraviZa\VHOST\VHostService", true))
            {
                key.SetValue("IPPort", port);
                key.SetValue("SearchJournal", Journal);
                key.Flush(); // Mono writes the file only a few seconds later otherwise
            }
            // A rooted Data Source is the SQL Server stand-in's folder: this run's databases, without setting
            // MSSQL_STANDIN_DIR in this process (the other tests' programs would inherit it)
            foreach (var (path, name) in new[] { (@"SOFTWARE\DRAREREX\Intellect\DB", "data"), (@"SOFTWARE\DRAREREX\Intellect\DB", "monitorsstv"), (@"SOFTWARE\BraviZa\MonitorSSTV", "MONCONNECT") })
                using (var key = Registry.LocalMachine.OpenSubKey(path, true))
                {
                    // Each of the three connection strings has its server address replaced by the
                    // sql folder path, so videosrv_e in this process opens this run's databases.
                    key.SetValue(name, ((string)key.GetValue(name)).Replace("Data Source=127.0.0.1", "Data Source=" + sql));
                    key.Flush();
                }

            // DbConnector retries without end while the database stand-in does not answer
            Assert.True(System.Threading.Tasks.Task.Run(() => Get("AppSettings", "ClientId")).Wait(120000), "videosrv_e did not reach the database stand-in");

            var started = new ManualResetEventSlim();
            _vhost = Start("mono", Path.Combine(ProgramRun.OutputOf("stubs/vhost"), "vhost.exe"), sql);
            // Output and error share one handler; e.Data is null when a stream closes, and a line
            // starting with "VHost" marks the server as listening.
            DataReceivedEventHandler add = (s, e) => { lock (VHostOutput) VHostOutput.AppendLine(e.Data); if (e.Data != null && e.Data.StartsWith("VHost")) started.Set(); };
            _vhost.OutputDataReceived += add;
            _vhost.ErrorDataReceived += add;
            // Asynchronous reads must begin after the handlers are attached, or early lines would
            // be lost.
            _vhost.BeginOutputReadLine();
            _vhost.BeginErrorReadLine();
            Assert.True(started.Wait(30000), "the video server stand-in did not start: " + VHostOutput);
        }

        public void Dispose()
        {
            if (!_vhost.HasExited)
                _vhost.Kill();
            Run.Dispose();
        }

        /// <summary>
        /// Starts program with the quoted file as its argument, giving the child the run root, the
        /// sql folder and the name of the folder above the build output.
        /// </summary>
        private Process Start(string program, string file, string sql)
        {
            var info = Run.StartInfo(program, "\"" + file + "\"");
            info.EnvironmentVariables["RUN_ROOT"] = Run.Root;
            info.EnvironmentVariables["MSSQL_STANDIN_DIR"] = sql;
            info.EnvironmentVariables["CONFIGURATION"] = new DirectoryInfo(ProgramRun.OutputOf("")).Parent.Name;
            return Process.Start(info);
        }

        /// <summary>A local port that nothing listens on.</summary>
        public static int FreePort()
        {
            // Port 0 makes the system choose a free port; the listener is stopped at once so the
            // port can be handed to the video server.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>A property of one of videosrv_e's internal classes (of its Instance, if not static).</summary>
        public static object Get(string type, string property)
        {
            var p = App.GetType("DRAREREX.videosrv_e." + type).GetProperty(property, BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // A static property is read without a target; otherwise the class's own Instance
            // property is read first, by the same method, and used as the target.
            return p.GetValue(p.GetGetMethod(true).IsStatic ? null : Get(type, "Instance"));
        }

        /// <summary>This thread's context (DbConnector keeps one per thread).</summary>
        public static MonitorSSTVEntities Context => (MonitorSSTVEntities)Get("DbConnector", "MonitorSstvContext");

        public static string Resource(string name) =>
            new ResourceManager("DRAREREX.videosrv_e.Properties.Resources", App).GetString(name);
    }

    /// <summary>
    /// One VideosrvRun is created for all test classes in this collection and disposed after the
    /// last; xUnit runs those classes one after another, never in parallel.
    /// </summary>
    [CollectionDefinition("videosrv_e in this process")]
    public class VideosrvCollection : ICollectionFixture<VideosrvRun> { }

    [Collection("videosrv_e in this process")]
    public class VideoServerTests
    {
        private readonly VideosrvRun _run;

        public VideoServerTests(VideosrvRun run)
        {
            _run = run;
        }

        /// <summary>
        /// Read from AppSettings so requests carry the code videosrv_e itself expects.
        /// </summary>
        private static string SecureCode => (string)VideosrvRun.Get("AppSettings", "SecureCode");

        /// <summary>A frames task stored in DlTasks as TaskFrames stores it, and its request.</summary>
        private static (DlTasks Task, DownloadQuery Query) NewFramesTask(string atm, DateTime time, int frames)
        {
            // ClientId makes the task this machine's; CameraTime and frame count decide which
            // frames the video server returns, FramesDistance is the spacing between frames.
            var task = new DlTasks
            {
                TaskID = Guid.NewGuid(), ClientID = (Guid)VideosrvRun.Get("AppSettings", "ClientId"), AtmID = atm, Type = (int)TaskType.Frames,
                Status = (int)TaskStatus.New, CreatedAt = DateTime.Now, ShouldStartAt = DateTime.Now, CameraNum = 1, CameraID = 5,
                CameraTime = time, Timeout = 30, FramesCount = frames, FramesDistance = 200
            };
            VideosrvRun.Context.DlTasks.AddObject(task);
            // Saving before the worker starts lets LoadWorker find the task by its id.
            VideosrvRun.Context.SaveChanges();
            return (task, new DownloadQuery
            {
                Type = DownloadQueryType.Frame, NumbATM = atm, CamId = task.CameraID, CameraNum = task.CameraNum, CameraTime = time,
                FramesCount = frames, FramesDistance = 200, SecureCode = SecureCode
            });
        }

        private static RunWorkerCompletedEventArgs RunToEnd(BackgroundWorker worker, object argument, Action whileRunning = null)
        {
            using (var done = new ManualResetEventSlim())
            {
                RunWorkerCompletedEventArgs result = null;
                // The handler is attached before RunWorkerAsync so a quick completion cannot be
                // missed.
                worker.RunWorkerCompleted += (s, e) => { result = e; done.Set(); };
                worker.RunWorkerAsync(argument);
                // whileRunning runs on the test thread while the worker runs, for cancelling it or
                // stopping a server mid-task.
                whileRunning?.Invoke();
                Assert.True(done.Wait(60000), "the worker did not finish");
                worker.Dispose();
                // An exception thrown inside the worker is reported in Error; any such exception
                // fails the test here.
                Assert.Null(result.Error);
                return result;
            }
        }

        /// <summary>LoadWorker on a stored task, as the program starts it: the video server from AppSettings (unless given), the task's timeout.</summary>
        private static DlTasks Load(DlTasks task, DownloadQuery query, double timeout, Action<BackgroundWorker> whileRunning = null, IPEndPoint endPoint = null)
        {
            endPoint = endPoint ?? (IPEndPoint)VideosrvRun.Get("AppSettings", "DestinationIpPoint");
            // The constructor takes the server address, the task id, the timeout in seconds and a
            // fourth argument of 0.
            var worker = (BackgroundWorker)Activator.CreateInstance(VideosrvRun.App.GetType("DRAREREX.videosrv_e.LoadWorker"), endPoint, task.TaskID, timeout, 0);
            RunToEnd(worker, query, whileRunning == null ? (Action)null : () => whileRunning(worker));
            // StoreWins replaces the task's values with those stored, so the status and
            // description the worker wrote through its own context become visible here.
            VideosrvRun.Context.Refresh(RefreshMode.StoreWins, task);
            return task;
        }

        [Fact]
        public void FramesTaskRunsToDoneWithItsFrames()
        {
            // Yesterday at 10:20:30.450, with three frames, is a time whose frames the video
            // server can deliver.
            var (task, query) = NewFramesTask("ATM1", DateTime.Today.AddDays(-1).Add(new TimeSpan(0, 10, 20, 30, 450)), 3);
            Load(task, query, task.Timeout);
            Assert.Equal((int)TaskStatus.Done, task.Status);
            // Frames land in export/OTHER/<machine>/<month_year>; backslashes in the stored path
            // are turned into slashes for this platform.
            Assert.Equal(Path.Combine(_run.Export, "OTHER", Environment.MachineName, task.CameraTime.ToString("MM_yyyy")), task.Path.Replace('\\', '/'));
            var frames = DownloadTaskHelper.GetFramesFilenames(task).ToList();
            Assert.Equal(3, frames.Count);
            Assert.All(frames, f => Assert.True(File.Exists(Path.Combine(task.Path.Replace('\\', '/'), f)), f));
        }

        [Fact]
        public void TimeOutEndsTheTaskInNetworkErrorWithTheTimeOutText()
        {
            var (task, query) = NewFramesTask("ATM2", DateTime.Today.AddDays(-1).AddHours(11), 100);
            // A 0.3 second timeout is far too short for 100 frames, so the task ends in
            // NetworkError with the timeout text.
            Load(task, query, 0.3);
            Assert.Equal((int)TaskStatus.NetworkError, task.Status);
            Assert.Equal(VideosrvRun.Resource("MES_ERR_TIME_IS_OUT"), task.Description);
        }

        [Fact]
        public void TimeOutEndsTheSearchAndTheTaskWhenTheServerNeverAnswers()
        {
            // The server's queue takes the connections and the requests, nothing answers them
            var silent = new TcpListener(IPAddress.Loopback, 0);
            // The listener takes connections into its queue but is never asked to accept them, so
            // requests are sent and no answer ever comes.
            silent.Start();
            var endPoint = (IPEndPoint)silent.LocalEndpoint;
            var request = new SearchRequest { NumbATM = "ATM5", SecureCode = SecureCode, DateFrom = DateTime.Today, DateTo = DateTime.Now, Text = "card" };
            // With a 0.3 second timeout and no answer the search ends as cancelled.
            Assert.True(RunToEnd(new SearchWorker(endPoint, Path.Combine(_run.Export, "none.trx"), 0.3), request).Cancelled);
            // The task's stop message waits for its answer until the server goes away
            var (task, query) = NewFramesTask("ATM5", DateTime.Today.AddDays(-1).AddHours(13), 3);
            // After two seconds the listener is stopped, which ends the wait for the stop
            // message's answer and lets the worker finish.
            Load(task, query, 0.3, worker => { Thread.Sleep(2000); silent.Stop(); }, endPoint);
            Assert.Equal((int)TaskStatus.NetworkError, task.Status);
            Assert.Equal(VideosrvRun.Resource("MES_ERR_TIME_IS_OUT"), task.Description);
        }

        [Fact]
        public void CancelEndsTheTaskPausedAfterTheStopMessage()
        {
            var (task, query) = NewFramesTask("ATM3", DateTime.Today.AddDays(-1).AddHours(12), 100);
            // CancelAsync comes after one second, while the 100 frames are still loading.
            Load(task, query, task.Timeout, worker => { Thread.Sleep(1000); worker.CancelAsync(); });
            Assert.Equal((int)TaskStatus.Paused, task.Status);
            // The server logs the stop message from another thread, so the check polls the shared
            // output under its lock for up to ten seconds.
            Assert.True(SpinWait.SpinUntil(() => { lock (_run.VHostOutput) return _run.VHostOutput.ToString().Contains("Stop: ATM3"); }, 10000), "no stop message");
            // A paused task has written none of its frames to the month folder.
            Assert.DoesNotContain(DownloadTaskHelper.GetFramesFilenames(task), f => File.Exists(Path.Combine(_run.Export, "OTHER", Environment.MachineName, task.CameraTime.ToString("MM_yyyy"), f)));
        }

        [Fact]
        public void ErrorCodeEndsTheTaskWithItsText()
        {
            // The archive holds nothing of the future: the server answers with its seek error.
            var (task, query) = NewFramesTask("ATM4", DateTime.Now.AddDays(1), 3);
            Load(task, query, task.Timeout);
            Assert.Equal((int)TaskStatus.Unknown, task.Status);
            Assert.Equal(VideosrvRun.Resource("RC_SEEK_FAIL"), task.Description);
        }

        [Fact]
        public void SearchReachesItsResultFileWithTheMatchingTitles()
        {
            var day = DateTime.Today.AddDays(-2);
            File.WriteAllLines(_run.Journal, new[]
            {
                day.AddHours(9).ToString(Stuff.VHostDatetimeFormat) + ";ATM7;1;Card inserted",
                day.AddHours(9).ToString(Stuff.VHostDatetimeFormat) + ";ATM7;2;Cash taken",
                day.AddHours(9).ToString(Stuff.VHostDatetimeFormat) + ";ATM8;1;Card inserted",
                day.AddHours(20).ToString(Stuff.VHostDatetimeFormat) + ";ATM7;1;Card inserted",
            });
            // The result file's path is built from the export folder and SecureCode with the
            // program's own pattern.
            string resultFile = string.Format(Stuff.ANSWER_FILE_PATTERN, _run.Export, SecureCode).Replace('\\', '/');
            var endPoint = (IPEndPoint)VideosrvRun.Get("AppSettings", "DestinationIpPoint");
            var request = new SearchRequest { NumbATM = "ATM7", SecureCode = SecureCode, DateFrom = day, DateTo = day.AddHours(12), Text = "card" };
            // The request matches only the first journal line: the second has no "card" (the match
            // ignores case), the third is another object, the fourth is after noon.
            var result = RunToEnd(new SearchWorker(endPoint, resultFile, 30), request);
            Assert.Equal(0, ((DataResponse)result.Result).RespCode);
            Assert.Equal(new[] { day.AddHours(9).ToString(Stuff.VHostDatetimeFormat) + ";ATM7;1;Card inserted" }, File.ReadAllLines(resultFile));
        }

        /// <summary>A method of videosrv_e's SocketClient, throwing what it throws.</summary>
        private static object Call(object client, string method, params object[] args)
        {
            // The method is chosen by the runtime types of the arguments, so an int picks
            // ReceiveMessage's length overload and a byte array SendMessage's.
            try { return client.GetType().GetMethod(method, args.Select(a => a.GetType()).ToArray()).Invoke(client, args); }
            catch (TargetInvocationException ex) { throw ex.InnerException; }
        }

        [Fact]
        public void ClientTakesWholeRepliesAndConnectsAgainAfterTheServerDroppedTheLink()
        {
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            byte[] reply = new DataResponse(ResponseCode.RESULT_ERROR_SEEK_FAIL, 5, "").ToByteArray();
            byte[] request = new StopDownloadMessage("ATM6", SecureCode, 0).ToByteArray();
            // Creating the client connects it, so the accept that follows finds the connection
            // already queued.
            var client = Activator.CreateInstance(VideosrvRun.App.GetType("DRAREREX.videosrv_e.SocketClient"), server.LocalEndpoint);
            var peer = server.AcceptSocket();
            // A reply that arrives in two parts
            System.Threading.Tasks.Task.Run(() => { peer.Send(reply, 4, 0); Thread.Sleep(300); peer.Send(reply, 4, reply.Length - 4, 0); });
            Assert.Equal(reply, Call(client, "ReceiveMessage", reply.Length));
            Action drop = () =>
            {
                // A zero linger time makes Close reset the connection instead of closing it
                // gracefully, and the next receive must fail with the link exception.
                peer.LingerState = new LingerOption(true, 0);
                peer.Close(); // reset
                Assert.Throws<VideosrvLinkException>(() => Call(client, "ReceiveMessage", reply.Length));
            };
            // After a drop a send connects again...
            drop();
            // The send reconnects by itself, so a new connection is accepted and the request's
            // bytes arrive whole.
            Call(client, "SendMessage", request);
            peer = server.AcceptSocket();
            Assert.Equal(request, new BinaryReader(new NetworkStream(peer)).ReadBytes(request.Length));
            // ...and so does a receive
            drop();
            // The accept runs on another thread because the receive below reconnects and blocks
            // until the reply comes.
            System.Threading.Tasks.Task.Run(() => { peer = server.AcceptSocket(); peer.Send(reply); });
            Assert.Equal(reply, Call(client, "ReceiveMessage", reply.Length));
            ((IDisposable)client).Dispose();
            server.Stop();
        }
    }
}
