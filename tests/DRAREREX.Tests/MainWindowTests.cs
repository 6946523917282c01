/*
 * Drives videosrv_e's FrmMain inside the test process, reaching its private controls and handlers
 * through reflection, with the run, database context and settings taken from the shared
 * VideosrvRun fixture. Every window is created on one background STA thread that runs a message
 * loop; test code calls into it with Invoke, while Click posts with BeginInvoke so a modal dialog
 * it opens can be found by polling. Until polls a condition every 100 ms and fails after a
 * timeout, and Task re-reads rows so statuses written by the window's workers are seen. Tests of
 * the collection run one after another, and each ends by closing its window without ending the
 * loop.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using DRAREREX.LocalizationForm;
using DRAREREX.videosrv_e;
using EntityModelCodeGenerator;
using Xunit;

namespace DRAREREX.Tests
{
    /// <summary>
    /// videosrv_e's main window in this process (on the Xvfb display), driven as a user would: its buttons
    /// clicked, the dialogs it opens answered in code; the run and the video server stand-in are VideosrvRun's.
    /// </summary>
    [Collection("videosrv_e in this process")]
    public class MainWindowTests : IDisposable
    {
        /// <summary>
        /// The fixture shared by the collection: its run folder, journal and settings stay the same
        /// across tests.
        /// </summary>
        private readonly VideosrvRun _run;
        private readonly FrmMain _window;

        /// <summary>
        /// One thread with a message loop for all windows of the tests (Mono's WinForms posts a worker's
        /// events to the first such thread of the process)
        /// </summary>
        private static readonly Lazy<Control> Ui = new Lazy<Control>(() =>
        {
            // Created on the loop thread so its handle, and every window made through it, belongs
            // to that thread.
            Control control = null;
            // The lazy value waits on this until the handle exists, since Invoke on the control
            // needs one.
            var ready = new ManualResetEventSlim();
            // Background so the never-ending Application.Run does not keep the test process alive.
            var thread = new Thread(() => { control = new Control(); control.CreateControl(); ready.Set(); Application.Run(); }) { IsBackground = true };
            // The apartment must be set before Start; WinForms dialogs expect an STA thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            return control;
        });
        /// <summary>
        /// The workplace's id; Task keeps to rows of this client so other workplaces' tasks are
        /// ignored.
        /// </summary>
        private static Guid ClientId => (Guid)VideosrvRun.Get("AppSettings", "ClientId");
        /// <summary>
        /// One context for the whole collection, so objects and tasks added by one test are still
        /// tracked in the next.
        /// </summary>
        private static MonitorSSTVEntities Context => VideosrvRun.Context;
        /// <summary>
        /// The request queue folder; requests go into In, and their files end in OutSuccess,
        /// OutFail or OutError.
        /// </summary>
        private string Query => Path.Combine(_run.Run.Root, "query");
        /// <summary>
        /// Each argument the viewer script receives is written to this file on its own line.
        /// </summary>
        private string ViewerLog => Path.Combine(_run.Run.Root, "viewer.log");

        public MainWindowTests(VideosrvRun run)
        {
            _run = run;
            // Program.LocHelper as Program sets it, on the localization folder of the run
            var loc = (UILocalizer)FormatterServices.GetUninitializedObject(typeof(UILocalizer));
            typeof(UILocalizer).GetField("_resourceAssembly", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(loc, Assembly.LoadFrom(Path.Combine(_run.Run.Root, "intellect", "Languages", "ru", "videosrv_e.resources.dll")));
            // Set on the Program type of the assembly the fixture loaded, the one the window's
            // code reads.
            VideosrvRun.App.GetType("DRAREREX.videosrv_e.Program").GetField("LocHelper").SetValue(null, loc);
            // the JPEG viewer at the registry's path: writes down what it is asked to open
            File.WriteAllText(Path.Combine(_run.Run.Root, "vhost", "SYSTEM", "JPEGViewer.exe"), "#!/bin/sh\nprintf '%s\\n' \"$@\" >> '" + ViewerLog + "'\n");
            // The script has to be executable for the window to start it as the viewer.
            Process.Start("chmod", "+x " + Path.Combine(_run.Run.Root, "vhost", "SYSTEM", "JPEGViewer.exe")).WaitForExit();
            // Created and shown on the loop thread, which then owns its handle, timers and events.
            _window = (FrmMain)Ui.Value.Invoke(new Func<FrmMain>(() => { var window = new FrmMain(); window.Show(); return window; }));
            // The grid gets its data source once the first load of tasks has finished.
            Until(() => Grid.DataSource != null);
        }

        public void Dispose()
        {
            // A test that already closed the window, as the pause test does, leaves nothing to
            // close.
            if (!_window.IsDisposed)
                Close();
        }

        /// <summary>Closes the window as the user does, but without its Application.Exit (the tests' message loop goes on).</summary>
        private void Close() => Do(() =>
        {
            // A delegate built on the same form and method equals the one the form added, so
            // removing it stops the handler that calls Application.Exit, which would end the
            // shared loop for every later test.
            _window.FormClosed -= (FormClosedEventHandler)Delegate.CreateDelegate(typeof(FormClosedEventHandler), _window, "FrmMain_FormClosed");
            _window.Close();
        });

        /// <summary>
        /// Runs on the window's thread and blocks until done; this overload hands back the result.
        /// </summary>
        private object Do(Func<object> f) => _window.Invoke(f);
        private void Do(Action a) => _window.Invoke(a);
        /// <summary>
        /// Walks from the runtime type through its bases, since controls may be declared on a base
        /// form; the name must exist, as the loop has no other exit.
        /// </summary>
        private static T Field<T>(object o, string name)
        {
            for (var t = o.GetType(); ; t = t.BaseType)
            {
                var field = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (field != null)
                    return (T)field.GetValue(o);
            }
        }
        private DataGridView Grid => Field<DataGridView>(_window, "dgvTasks");

        /// <summary>A button of the window, clicked from its message loop (a dialog it opens does not block the test).</summary>
        private void Click(string button) => _window.BeginInvoke(new Action(() => Field<ToolStripButton>(_window, button).PerformClick()));

        /// <summary>
        /// The condition is checked before the clock, so one that already holds returns at once;
        /// otherwise it is retried every 100 ms for up to 60 seconds by default.
        /// </summary>
        private static void Until(Func<bool> condition, int seconds = 60)
        {
            for (var sw = Stopwatch.StartNew(); !condition(); Thread.Sleep(100))
                Assert.True(sw.Elapsed.TotalSeconds < seconds, "timed out");
        }

        /// <summary>
        /// Looks on the window's thread for the first visible open form of type T, so a dialog
        /// already closed is not taken.
        /// </summary>
        private T Dialog<T>() where T : Form
        {
            T form = null;
            Until(() => (form = (T)Do(() => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible))) != null);
            return form;
        }

        /// <summary>
        /// OverwriteChanges makes a reload replace tracked entities with what the workers wrote;
        /// which is a plain delegate, so it runs on the loaded list, and null means no match.
        /// </summary>
        private static DlTasks Task(Func<DlTasks, bool> which)
        {
            var context = Context;
            context.DlTasks.MergeOption = System.Data.Objects.MergeOption.OverwriteChanges;
            return context.DlTasks.Where(t => t.ClientID == ClientId).ToList().FirstOrDefault(which);
        }

        /// <summary>
        /// Objects are kept across tests, so an id already present is left as it is.
        /// </summary>
        private static void AddObject(string id, int cameras)
        {
            var context = Context;
            if (context.atm_list.Any(a => a.Terminal_id == id))
                return;
            // camid11 and camid12 are the camera ids of cameras 1 and 2: a request for camera 2
            // later gives CameraID 6.
            context.atm_list.AddObject(new atm_list { ac_id = Math.Abs(id.GetHashCode()), Name = "Object " + id, Terminal_id = id, VerSoft = 400, CamCnt = cameras, camid11 = 5, camid12 = 6 });
            context.SaveChanges();
        }

        /// <summary>Runs <paramref name="action"/> with this workplace's video server at another local port.</summary>
        private static void WithVideoServerAt(int port, Action action)
        {
            // The port of this workplace's client record in the settings instance, used to reach
            // the video server.
            var client = Field<DlClients>(VideosrvRun.Get("AppSettings", "Instance"), "_thisClient");
            var old = client.DestPort;
            client.DestPort = port;
            try
            {
                action();
            }
            finally
            {
                // Restored in finally, so later tests reach the usual server even if the action
                // fails.
                client.DestPort = old;
            }
        }

        /// <summary>
        /// A frames task that may start at once; CreatedAt is the date the archive period of the
        /// grid filters on.
        /// </summary>
        private DlTasks AddWaitingFramesTask(string atm, int frames, DateTime created)
        {
            var task = new DlTasks
            {
                TaskID = Guid.NewGuid(), ClientID = ClientId, AtmID = atm, Type = (int)TaskType.Frames, Status = (int)TaskStatus.Waiting,
                CreatedAt = created, ShouldStartAt = DateTime.Now, CameraNum = 1, CameraID = 5, CameraTime = DateTime.Today.AddDays(-1).AddHours(13),
                Path = "", Timeout = 30, FramesCount = frames, FramesDistance = 200
            };
            Context.DlTasks.AddObject(task);
            Context.SaveChanges();
            return task;
        }

        [Fact]
        public void NewFramesTaskIsStoredReportedRunToDoneAndItsFramesOpened()
        {
            // An object with one camera, so camera 1 is valid.
            AddObject("ATM21", 1);
            // Yesterday at 9:30:15.250, a time with milliseconds to check their handling.
            var time = DateTime.Today.AddDays(-1).Add(new TimeSpan(0, 9, 30, 15, 250));
            // Posted, so the test goes on while the object dialog is modal.
            Click("btnNewFrames");
            var select = Dialog<ObjectSelectForm>();
            Do(() =>
            {
                var grid = Field<DataGridView>(select, "dgvObjectList");
                // Selected before sorting, to check that sorting keeps the selection.
                grid.Rows.Cast<DataGridViewRow>().Single(r => ((atm_list)r.DataBoundItem).Terminal_id == "ATM21").Selected = true;
                // a header click sorts by its column, a second one reverses the order; the object stays selected and in view
                foreach (var descending in new[] { false, true })
                {
                    // The protected header click handler is called with row index -1, the header;
                    // the first pass sorts ascending, the second reverses.
                    typeof(DataGridView).GetMethod("OnColumnHeaderMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[]
                        { new DataGridViewCellMouseEventArgs(grid.Columns["Terminal_id"].Index, -1, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)) });
                    var ids = grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["Terminal_id"].Value).ToList();
                    // The ids read from the grid must equal themselves sorted the expected way.
                    Assert.Equal(descending ? ids.OrderByDescending(i => i) : ids.OrderBy(i => i), ids);
                    Assert.Equal("ATM21", ((atm_list)grid.SelectedRows[0].DataBoundItem).Terminal_id);
                    Assert.Equal(0, grid.HorizontalScrollingOffset);
                }
                // Setting DialogResult closes the modal dialog and returns OK to the window, which
                // then opens the frames dialog.
                select.DialogResult = DialogResult.OK;
            });
            var frames = Dialog<TaskFrames>();
            Do(() =>
            {
                // the picker keeps the milliseconds of the moment it was set; the typed ones replace them
                frames.dpDateFrom.Value = time.AddMilliseconds(131);
                // With 131 ms picked, the time is 9:30:15.381; the 250 typed here gives
                // 9:30:15.250, which is the expected CameraTime.
                Field<NumericUpDown>(frames, "edMilliseconds").Value = 250;
                Field<ComboBox>(frames, "cbCount").Text = "3";
                Field<Control>(frames, "cbDistance").Text = "500";
                Field<Button>(frames, "btnCreate").PerformClick();
            });
            DlTasks task = null;
            // Task is null until the window has stored the task, so the status is read only after
            // that.
            Until(() => (task = Task(t => t.AtmID == "ATM21")) != null && task.Status == (int)TaskStatus.Done);
            Assert.Equal(new int?[] { 3, 500 }, new[] { task.FramesCount, task.FramesDistance });
            Assert.Equal(time, task.CameraTime);
            Assert.Equal(100, task.Progress);
            // Creating the task also records an operator action for the object starting at the
            // chosen time.
            Assert.Contains(Context.operator_actions_info.ToList(), a => a.ObjID == "ATM21" && a.DateBegin == time);
            // the grid shows it, status in words; the viewer was given the first frame
            Until(() => (string)Do(() => Grid.Rows.Cast<DataGridViewRow>().Where(r => ((DlTasks)r.DataBoundItem).AtmID == "ATM21")
                .Select(r => r.Cells["Status"].FormattedValue).FirstOrDefault()) == VideosrvRun.Resource("UI_STATUS_STOPPED"));
            // The viewer is started only after the download ends, so its log may appear later.
            Until(() => File.Exists(ViewerLog));
            // The expected name is the first of the file names made for the task's frames.
            Assert.Contains(DownloadTaskHelper.GetFramesFilenames(task).First(), File.ReadAllText(ViewerLog));
            // the progress cells paint without a current row too
            Do(() => { Grid.CurrentCell = null; Grid.DrawToBitmap(new System.Drawing.Bitmap(Grid.Width, Grid.Height), Grid.ClientRectangle); });
        }

        [Fact]
        public void PauseStopsTheSelectedTaskAndClosingAbortsTheOthers()
        {
            AddObject("ATM22", 1);
            // A thousand frames keep both tasks downloading long enough to pause one and close
            // with the other still running.
            var paused = AddWaitingFramesTask("ATM22", 1000, DateTime.Now);
            // Created a second earlier, so the two tasks differ in CreatedAt.
            var aborted = AddWaitingFramesTask("ATM22", 1000, DateTime.Now.AddSeconds(-1));
            Until(() => Task(t => t.TaskID == aborted.TaskID).Status == (int)TaskStatus.Downloading && Task(t => t.TaskID == paused.TaskID).Status == (int)TaskStatus.Downloading);
            // Only the row of the task to pause is selected, so the pause applies to it alone.
            Do(() => { foreach (DataGridViewRow r in Grid.Rows) r.Selected = ((DlTasks)r.DataBoundItem).TaskID == paused.TaskID; });
            Click("btnPause");
            Until(() => Task(t => t.TaskID == paused.TaskID).Status == (int)TaskStatus.Paused);
            // The other task keeps downloading until the window is closed.
            Assert.Equal((int)TaskStatus.Downloading, Task(t => t.TaskID == aborted.TaskID).Status);
            Close();
            // the window has waited for its workers: each has recorded its stop
            Assert.Empty(Field<System.Collections.IDictionary>(_window, "_workers"));
            // A task stopped by closing the window is recorded as Paused, like one paused by hand.
            Assert.Equal((int)TaskStatus.Paused, Task(t => t.TaskID == aborted.TaskID).Status);
        }

        [Fact]
        public void ATaskWhoseLinkIsResetEndsInNetworkError()
        {
            AddObject("ATM26", 1);
            // Port 0 lets the system pick a free port, read back from LocalEndpoint.
            var server = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            server.Start();
            WithVideoServerAt(((System.Net.IPEndPoint)server.LocalEndpoint).Port, () =>
            {
                // Added inside the redirect so its worker connects to this listener rather than to
                // the usual server.
                var task = AddWaitingFramesTask("ATM26", 1, DateTime.Now);
                using (var peer = server.AcceptSocket())
                {
                    // Reading one byte makes sure the worker has connected and sent its request
                    // before the link is cut.
                    peer.Receive(new byte[1]);
                    // Lingering on with zero timeout makes closing the socket send a reset instead
                    // of a normal end.
                    peer.LingerState = new System.Net.Sockets.LingerOption(true, 0);
                }
                Until(() => Task(t => t.TaskID == task.TaskID).Status == (int)TaskStatus.NetworkError);
            });
            // Stopped only after the port is restored, so no worker still needs the listener.
            server.Stop();
        }

        [Fact]
        public void SettingsChangeTheArchivePeriodOfTheGrid()
        {
            AddObject("ATM23", 1);
            // Five days old: inside a seven-day archive period and outside a three-day one.
            var old = AddWaitingFramesTask("ATM23", 1, DateTime.Today.AddDays(-5));
            Func<bool> shown = () => (bool)Do(() => Grid.Rows.Cast<DataGridViewRow>().Any(r => ((DlTasks)r.DataBoundItem).TaskID == old.TaskID));
            // With 7 days the old task must be listed, with 3 it must go; each change is saved
            // through the settings dialog.
            foreach (var days in new[] { "7", "3" })
            {
                Click("btnSettings");
                var settings = Dialog<AppConfigure>();
                Do(() => { Field<ComboBox>(settings, "cbArchTasksPeriod").Text = days; Field<Button>(settings, "btnSave").PerformClick(); });
                Until(() => shown() == (days == "7"));
            }
        }

        [Fact]
        public void OpeningAResultThatFailsShowsTheCantOpenText()
        {
            AddObject("ATM24", 1);
            var task = AddWaitingFramesTask("ATM24", 1, DateTime.Now);
            // Done first, so Open has frames to hand to the viewer.
            Until(() => Task(t => t.TaskID == task.TaskID).Status == (int)TaskStatus.Done);
            // Without the viewer file, starting it fails and the window shows its message box.
            File.Delete(Path.Combine(_run.Run.Root, "vhost", "SYSTEM", "JPEGViewer.exe"));
            Do(() => { foreach (DataGridViewRow r in Grid.Rows) r.Selected = ((DlTasks)r.DataBoundItem).TaskID == task.TaskID; });
            Click("btnOpen");
            var message = Dialog<DRAREREX.VideosrvLibrary.MsgDlgForm>();
            // The text of the box's controls and of their direct children, so a label inside a
            // panel is included.
            var text = (string)Do(() => string.Join("\n", message.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(c.Controls.Cast<Control>())).Select(c => c.Text)));
            // Closed before asserting, so a failed assertion leaves no modal box for later tests.
            Do(() => message.Close());
            // Only the part before the first placeholder, since the shown text has values filled
            // in.
            Assert.Contains(VideosrvRun.Resource("MES_CANT_OPEN_FRAMES").Split('{')[0], text);
        }

        /// <summary>
        /// Defaults: object ATM25, length 30, and an execute time in 2100, so created tasks stay
        /// waiting.
        /// </summary>
        private string Request(string name, string titles, int cam, string begin, string end = null, string execute = "01-01-2100 00:00:00", string id = "ATM25", int length = 30)
        {
            string file = Path.Combine(Query, "In", name + ".xml");
            // Written under a .part name and then renamed, so the queue never reads a half-written
            // request.
            File.WriteAllText(file + ".part", "<Settings><ID>" + id + "</ID><Titles>" + titles + "</Titles><Length>" + length + "</Length><Cam>" + cam
                + "</Cam><OnlyWithTitles>1</OnlyWithTitles><DownloadSpeed>0</DownloadSpeed><DateTimeBegin>" + begin + "</DateTimeBegin>"
                + (end == null ? "" : "<DateTimeEnd>" + end + "</DateTimeEnd>") + "<DateTimeExecute>" + execute + "</DateTimeExecute></Settings>");
            File.Move(file + ".part", file);
            return name + ".xml";
        }

        /// <summary>
        /// A handled request's file ends up in one of the queue's output folders.
        /// </summary>
        private void Moved(string file, string folder) => Until(() => File.Exists(Path.Combine(Query, folder, file)));

        [Fact]
        public void QueueRequestsBecomeVideoTasksAndTheirFilesMove()
        {
            // Two cameras, so camera 2 is valid and camera 99 is not.
            AddObject("ATM25", 2);
            var day = DateTime.Today.AddDays(-3);
            // A length of 9999 is expected to be stored as a Duration of 120.
            Moved(Request("plain", "0", 2, day.AddHours(8).ToString("dd-MM-yyyy HH:mm:ss"), length: 9999), "OutSuccess");
            var task = Task(t => t.AtmID == "ATM25" && t.CameraTime == day.AddHours(8));
            // Camera 2 maps to camid12, so CameraID is 6, and the execute time becomes
            // ShouldStartAt.
            Assert.Equal(new object[] { (int)TaskType.Video, (int)TaskStatus.Waiting, 120, 2, 6, new DateTime(2100, 1, 1) },
                new object[] { task.Type, task.Status, task.Duration, task.CameraNum, task.CameraID, task.ShouldStartAt });
            // a request under a name handled before: its file leaves In and Work, and it is taken once
            var nine = day.AddHours(9);
            // The same file name as the first request, with a different time.
            string again = Request("plain", "0", 2, nine.ToString("dd-MM-yyyy HH:mm:ss"));
            Until(() => !File.Exists(Path.Combine(Query, "In", again)) && !File.Exists(Path.Combine(Query, "In", "Work", again)));
            // The repeated request creates exactly one task for nine o'clock.
            Assert.Single(Context.DlTasks.Where(t => t.AtmID == "ATM25" && t.CameraTime == nine).ToList());

            // Journal lines hold a time, the object, a camera and a text; two say "Card retained",
            // on cameras 1 and 2.
            File.WriteAllLines(_run.Journal, new[]
            {
                day.AddHours(10).ToString(Stuff.VHostDatetimeFormat) + ";ATM25;1;Card retained",
                day.AddHours(11).ToString(Stuff.VHostDatetimeFormat) + ";ATM25;2;Card retained",
                day.AddHours(12).ToString(Stuff.VHostDatetimeFormat) + ";ATM25;1;Cash taken",
            });
            // Camera 0 with titles: one task per journal line whose text matches "retained", on
            // that line's camera, so 10:1 and 11:2 but not 12:00.
            Moved(Request("titles", "retained", 0, day.ToString("dd-MM-yyyy HH:mm:ss"), day.AddHours(23).ToString("dd-MM-yyyy HH:mm:ss")), "OutSuccess");
            Assert.Equal(new[] { "10:1", "11:2" }, new[] { 10, 11, 12 }.Select(h => Task(t => t.AtmID == "ATM25" && t.CameraTime == day.AddHours(h)))
                .Where(t => t != null).Select(t => t.CameraTime.Hour + ":" + t.CameraNum));
            // The titles searched for are also kept in lookup_info.
            Assert.Contains(Context.lookup_info.ToList(), l => l.Info == "retained");

            // the video server unreachable: the search fails, its request goes to OutFail, the queue goes on
            WithVideoServerAt(VideosrvRun.FreePort(), () =>
                Moved(Request("unreachable", "retained", 0, day.ToString("dd-MM-yyyy HH:mm:ss"), day.AddHours(23).ToString("dd-MM-yyyy HH:mm:ss")), "OutFail"));

            // Camera 99 is out of range for a two-camera object, so the request goes to OutError.
            Moved(Request("faulty", "0", 99, day.ToString("dd-MM-yyyy HH:mm:ss")), "OutError");
            // The queue log sits in In, named by the month without padding, such as query_3.log.
            var log = File.ReadAllText(Path.Combine(Query, "In", "query_" + DateTime.Now.Month + ".log"));
            Assert.Contains("faulty.xml The parameter \"Cam\" is incorrect (99)", log);
            // The failed search is logged with the translated cannot-connect message.
            Assert.Contains("unreachable.xml Search failed: " + VideosrvRun.Resource("MES_CANT_CONNECT_VIDEOSRV"), log);
        }
    }
}
