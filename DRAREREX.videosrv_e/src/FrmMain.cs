/*
 * Main window of the download client: it lists this workstation's download tasks from the
 * database, starts each due task on its own LoadWorker, and opens finished results in an external
 * program. Two timers drive the work, and connect starts them only after the form has been shown.
 * tmrTasks polls every second for waiting tasks whose start time has passed. tmrQuery polls an XML
 * request queue every three seconds; an accepted request either becomes a video task directly or
 * first runs a title search whose hits become video tasks. Completion handlers update the shared
 * entity context, the _workers map and the single _queryWorker slot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Objects;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EntityModelCodeGenerator;
using DRAREREX.videosrv_e.Properties;
using DRAREREX.VideosrvLibrary;

namespace DRAREREX.videosrv_e
{
    /// <summary>
    /// Главное окно программы: задачи рабочего места, их запуск и приостановка, новые задачи на кадры,
    /// открытие результатов, настройки, очередь запросов (XML) и поиск по журналу, состояние связи с БД
    /// </summary>
    public partial class FrmMain : ColorStyledForm
    {
        /// <summary>
        /// Running downloads keyed by TaskID. An entry is added when a task starts and removed in
        /// loadWorker_RunWorkerCompleted. Pause looks workers up here, tmrTasks_Tick uses it to
        /// avoid starting a task twice, and closing waits until it is empty.
        /// </summary>
        private readonly Dictionary<Guid, LoadWorker> _workers = new Dictionary<Guid, LoadWorker>();
        /// <summary>
        /// Title history passed to Stuff.SaveInfoAboutTitle after each successful search.
        /// </summary>
        private readonly AutoCompleteStringCollection _titles = new AutoCompleteStringCollection();
        /// <summary>
        /// Object chosen in the last new-frames dialog; it is handed back to the selection list the
        /// next time.
        /// </summary>
        private atm_list _lastObject;
        /// <summary>
        /// The one scan or search currently in flight, or null. tmrQuery_Tick starts nothing while
        /// it is set, so queue requests are handled strictly one at a time.
        /// </summary>
        private BackgroundWorker _queryWorker;

        public FrmMain()
        {
            InitializeComponent();

            // Вызывается после InitializeComponent, когда элементы уже созданы
            Program.LocHelper.Localize(this);
        }

        private void FrmMain_Shown(object sender, EventArgs e)
        {
            // Соединение начинается после показа окна
            BeginInvoke(new MethodInvoker(connect));
        }

        private void connect()
        {
            try
            {
                // Первое обращение ждёт соединения с обеими БД и создаёт запись DlClients этого места
                _log.InfoFormat("Client {0} is ready", AppSettings.Instance.ClientId);
                refreshGrid();
                // The task timer always runs, while the queue timer is enabled only when the
                // QueryEnable setting is on.
                tmrTasks.Start();
                tmrQuery.Enabled = AppSettings.Instance.QueryEnable;
            }
            catch (Exception ex)
            {
                // Ошибка идёт в обработчик Program, как ошибки окна (Mono не передаёт ему ошибки BeginInvoke)
                Application.OnThreadException(ex);
            }
        }

        /// <summary>
        /// Показать состояние связи с БД (может вызываться из рабочих потоков)
        /// </summary>
        public void ShowDbConnectionStatus(bool isConnected)
        {
            if (InvokeRequired)
            {
                // BeginInvoke queues the same call on the UI thread and returns at once, without
                // waiting for the labels to change.
                BeginInvoke(new Action<bool>(ShowDbConnectionStatus), isConnected);
                return;
            }
            // Exactly one of the two status labels is visible at any time.
            lblDbLinkOk.Visible = isConnected;
            lblDbLinkLost.Visible = !isConnected;
        }

        #region Таблица задач

        private void initGrid()
        {
            // Every column is hidden first. The columns named below are then passed to
            // Stuff.UpdateColumn with a header and consecutive positions from 0 (Status) to 14
            // (Description); the progress column gets the extra argument 100.
            foreach (DataGridViewColumn column in dgvTasks.Columns)
                column.Visible = false;
            var i = 0;
            Stuff.UpdateColumn(dgvTasks, "Status", Resources.SG_SSTATUS, i++);
            Stuff.UpdateColumn(dgvTasks, "colProgress", colProgress.HeaderText, i++, 100);
            Stuff.UpdateColumn(dgvTasks, "Type", Resources.SG_STYPE, i++);
            Stuff.UpdateColumn(dgvTasks, "AtmID", Resources.SG_ATM_ID, i++);
            Stuff.UpdateColumn(dgvTasks, "AtmName", Resources.SG_OBJECT_NAME, i++);
            Stuff.UpdateColumn(dgvTasks, "CameraName", Resources.SG_CAMERA, i++);
            Stuff.UpdateColumn(dgvTasks, "CameraTime", Resources.SG_DATETIME, i++);
            Stuff.UpdateColumn(dgvTasks, "Duration", Resources.SG_DURATION, i++);
            Stuff.UpdateColumn(dgvTasks, "FramesCount", Resources.SG_FRAMES_CNT, i++);
            Stuff.UpdateColumn(dgvTasks, "FramesDistance", Resources.SG_FRAMES_DISTANCE, i++);
            Stuff.UpdateColumn(dgvTasks, "BytesReceived", Resources.SG_SIZE_RECEIVED, i++);
            Stuff.UpdateColumn(dgvTasks, "BytesTotal", Resources.SG_SIZE_TOTAL, i++);
            Stuff.UpdateColumn(dgvTasks, "DownloadSpeed", Resources.SG_SPEED, i++);
            Stuff.UpdateColumn(dgvTasks, "ShouldStartAt", Resources.SG_TIME, i++);
            Stuff.UpdateColumn(dgvTasks, "Description", Resources.SG_DESCRIPTION, i);
            Stuff.FormatColumn(dgvTasks, "CameraTime", Stuff.DateTimeFormatStrict);
            Stuff.FormatColumn(dgvTasks, "ShouldStartAt", Stuff.DatetimeFormat);
        }

        /// <summary>
        /// Задачи этого рабочего места за период архива из настроек (0 - за сегодня), свежие сверху
        /// </summary>
        private void refreshGrid()
        {
            var selected = selectedTask;
            // For example, a setting of 3 gives midnight three days before today, and 0 gives
            // today's midnight.
            var from = DateTime.Today.AddDays(-AppSettings.Instance.ShowLastRecordsCount);
            var clientId = AppSettings.Instance.ClientId;
            var tasks = DbConnector.Instance.MonitorSstvContext.DlTasks;
            // Задачи меняют рабочие потоки в своих контекстах: значения берутся из БД
            tasks.MergeOption = MergeOption.OverwriteChanges;
            // Tasks are filtered by this client and by creation time, then ordered newest first.
            var list = tasks.Where(t => t.ClientID == clientId && t.CreatedAt >= from).OrderByDescending(t => t.CreatedAt).ToList();
            // Те же задачи: их значения уже обновлены запросом, таблица только перерисовывается (выделение остаётся)
            var bound = dgvTasks.DataSource as List<DlTasks>;
            // With OverwriteChanges the context hands back the same tracked DlTasks instances, so
            // an unchanged task set compares equal item by item. Skipping the rebind keeps the
            // current row and avoids recreating the columns on every progress event.
            if (bound != null && bound.SequenceEqual(list))
            {
                dgvTasks.Invalidate();
                return;
            }
            dgvTasks.DataSource = list;
            // Колонки создаются заново при каждой привязке (так их создаёт Mono)
            initGrid();
            // Выделенная задача остаётся выделенной (текущая строка нужна ячейкам прогресса)
            var current = dgvTasks.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => selected != null && ((DlTasks)r.DataBoundItem).TaskID == selected.TaskID);
            // If the previously selected task is gone, or nothing was selected, the first row
            // becomes current; an empty list leaves no current cell.
            if (dgvTasks.Rows.Count > 0)
                dgvTasks.CurrentCell = (current ?? dgvTasks.Rows[0]).Cells["Status"];
        }

        private DlTasks selectedTask
        {
            // Null when no row is selected or the bound item is not a DlTasks. Callers read it
            // more than once, so each read looks at the grid again.
            get { return dgvTasks.SelectedRows.Count > 0 ? dgvTasks.SelectedRows[0].DataBoundItem as DlTasks : null; }
        }

        private void dgvTasks_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            var name = dgvTasks.Columns[e.ColumnIndex].Name;
            // Only integer cell values in the Status and Type columns are replaced with their
            // display text; everything else keeps its default formatting.
            if (e.Value is int && (name == "Status" || name == "Type"))
            {
                e.Value = name == "Status" ? TaskStatusHelper.Instance.ToString((int)e.Value) : TaskTypeHelper.Instance.ToString((int)e.Value);
                e.FormattingApplied = true;
            }
        }

        #endregion

        #region Задачи: создание, запуск, приостановка, результат

        private void btnNewFrames_Click(object sender, EventArgs e)
        {
            // Cancelling the object list or the frames dialog leaves the database and the grid
            // untouched.
            var obj = ObjectSelectForm.GetObjectFromList(_lastObject);
            if (obj == null)
                return;
            _lastObject = obj;
            using (var form = new TaskFrames(obj.Terminal_id, false))
            {
                if (form.ShowDialog(this) != DialogResult.OK)
                    return;
                var task = form.DownloadTask;
                DbConnector.Instance.MonitorSstvContext.DlTasks.AddObject(task);
                DbConnector.Instance.MonitorSstvContext.SaveChanges();
                // The logged period ends FramesDistance × FramesCount milliseconds after
                // CameraTime: 10 frames 500 ms apart end 5000 ms later. A missing count or
                // distance counts as 0, so the end equals the start.
                Stuff.LogForReport(task.Type, task.AtmID, task.CameraTime,
                    task.CameraTime.AddMilliseconds((double)task.FramesDistance.GetValueOrDefault() * task.FramesCount.GetValueOrDefault()), task.CameraName);
            }
            refreshGrid();
        }

        /// <summary>
        /// Запускает ожидающие задачи, время которых пришло: по одному LoadWorker на задачу
        /// </summary>
        private void tmrTasks_Tick(object sender, EventArgs e)
        {
            var now = DateTime.Now;
            var clientId = AppSettings.Instance.ClientId;
            // Tasks still marked Waiting while their worker runs are filtered out below by the
            // _workers check, so each task gets at most one worker.
            var due = DbConnector.Instance.MonitorSstvContext.DlTasks
                .Where(t => t.ClientID == clientId && t.Status == (int)TaskStatus.Waiting && t.ShouldStartAt <= now).ToList();
            foreach (var task in due.Where(t => !_workers.ContainsKey(t.TaskID)))
            {
                LoadWorker worker;
                try
                {
                    worker = new LoadWorker(AppSettings.Instance.DestinationIpPoint, task.TaskID, task.Timeout);
                }
                catch (VideosrvLinkException ex)
                {
                    // Нет связи с VIDEOSRV: задача не запускается, причина видна в таблице
                    _log.Error("Can't start task " + task.TaskID, ex);
                    // Marking the task NetworkError and saving it drops it out of the Waiting
                    // query, so it is not retried on every tick.
                    task.Status = (int)TaskStatus.NetworkError;
                    task.Description = ex.Message;
                    DbConnector.Instance.MonitorSstvContext.SaveChanges();
                    refreshGrid();
                    continue;
                }
                // Each progress report re-queries the grid, which redraws the live values without
                // losing the selection.
                worker.ProgressChanged += (s, a) => refreshGrid();
                worker.RunWorkerCompleted += loadWorker_RunWorkerCompleted;
                _workers.Add(task.TaskID, worker);
                // Nullable duration and frame fields become 0, and the object id is trimmed of
                // padding before it is sent.
                worker.RunWorkerAsync(new DownloadQuery
                {
                    Type = (DownloadQueryType)task.Type,
                    NumbATM = task.AtmID.Trim(),
                    CamId = task.CameraID,
                    CameraNum = task.CameraNum,
                    CameraTime = task.CameraTime,
                    Length = task.Duration.GetValueOrDefault(),
                    FramesCount = task.FramesCount.GetValueOrDefault(),
                    FramesDistance = task.FramesDistance.GetValueOrDefault(),
                    SecureCode = AppSettings.Instance.SecureCode
                });
            }
        }

        private void loadWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var worker = (LoadWorker)sender;
            // Removing the entry here is what ends the wait loop in FrmMain_FormClosing.
            _workers.Remove(worker.TaskId);
            worker.Dispose();
            // First throws if the task row no longer exists for this TaskID.
            var task = DbConnector.Instance.MonitorSstvContext.DlTasks.First(t => t.TaskID == worker.TaskId);
            if (e.Error != null)
            {
                // Связь с VIDEOSRV оборвалась (или иной сбой) посреди задачи: задача не остаётся «в работе»
                _log.Error("Task " + worker.TaskId + " failed", e.Error);
                // A link failure and any other exception map to two different statuses, and the
                // exception message becomes the task description shown in the grid.
                task.Status = (int)(e.Error is VideosrvLinkException ? TaskStatus.NetworkError : TaskStatus.FatalError);
                task.Description = e.Error.Message;
                DbConnector.Instance.MonitorSstvContext.SaveChanges();
            }
            refreshGrid();
            // The status is read after the refresh. Only tasks that ended Done and have a nonzero
            // OpenImmediately flag open automatically.
            if (task.Status == (int)TaskStatus.Done && task.OpenImmediately != 0)
                openResult(task);
        }

        private void btnPause_Click(object sender, EventArgs e)
        {
            LoadWorker worker;
            // Only a task with a running worker can be paused; CancelAsync only asks the worker to
            // stop and does not wait for it.
            if (selectedTask != null && _workers.TryGetValue(selectedTask.TaskID, out worker))
                worker.CancelAsync();
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            if (selectedTask != null && selectedTask.Status == (int)TaskStatus.Done)
                openResult(selectedTask);
        }

        /// <summary>
        /// Кадры - в JPEGViewer (первый кадр), видео - в проигрывателе Windows (файл .avi) либо в плеере Axxon (папка)
        /// </summary>
        private void openResult(DlTasks task)
        {
            // The caption is built before the launch so the error message can name the object,
            // camera and time.
            var caption = String.Format("{0} {1} {2:" + Stuff.DatetimeFormat + "}", task.AtmID.Trim(), task.CameraName, task.CameraTime);
            try
            {
                // For frames the path of the first frame file is quoted and passed to the viewer;
                // an empty frame list makes First throw, and that lands in the catch below.
                if (task.Type == (int)TaskType.Frames)
                    Process.Start(AppSettings.Instance.JpegViewerPath,
                        "\"" + Path.Combine(task.Path, DownloadTaskHelper.GetFramesFilenames(task).First()) + "\"");
                else if (File.Exists(task.Path + DownloadTaskHelper.DEST_FILE_VIDEO_EXTENSION))
                    Process.Start(AppSettings.Instance.WindowsMediaPlayerPath, "\"" + task.Path + DownloadTaskHelper.DEST_FILE_VIDEO_EXTENSION + "\"");
                else
                    Process.Start(String.Format(AppSettings.Instance.AxxonPlayerPath, AXXON_PLAYER_NAME), String.Format(AppSettings.Instance.AxxonPlayerArguments, task.Path));
            }
            catch (Exception ex)
            {
                // Every failure, including a missing program, is logged and reported to the user;
                // none of them is rethrown.
                _log.Error("Can't open the result of task " + task.TaskID, ex);
                MsgDlgForm.Instance.ShowError(String.Format(task.Type == (int)TaskType.Frames ? Resources.MES_CANT_OPEN_FRAMES : Resources.MES_CANT_OPEN_VIDEO, caption));
            }
        }

        /// <summary>
        /// Substituted into the AxxonPlayerPath format string to build the player executable path.
        /// </summary>
        private const string AXXON_PLAYER_NAME = "AxxonPlayer.exe";

        private void btnSettings_Click(object sender, EventArgs e)
        {
            using (var form = new AppConfigure())
            {
                // The grid is reloaded only on OK, because the settings may change the client or
                // the archive period.
                if (form.ShowDialog(this) == DialogResult.OK)
                    refreshGrid();
            }
        }

        #endregion

        #region Очередь запросов (XML) и поиск по журналу

        private void tmrQuery_Tick(object sender, EventArgs e)
        {
            // A scan or search is still running, so this tick does nothing and the next tick tries
            // again.
            if (_queryWorker != null)
                return;
            var scan = new ScanWorker();
            scan.RunWorkerCompleted += scanWorker_RunWorkerCompleted;
            _queryWorker = scan;
            scan.RunWorkerAsync();
        }

        /// <summary>
        /// Результат 0 - запрос принят: без титров (Titles = "0") - задача на видео, с титрами - поиск по журналу
        /// </summary>
        private void scanWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _queryWorker = null;
            // The request read by the scan is taken from the worker before anything else, since
            // both branches below need it.
            var xml = ((ScanWorker)sender)._xmlSettings;
            if (e.Error != null)
                _log.Error("Can't scan the request queue", e.Error);
            // The cast to int is evaluated only when there is no error. Any nonzero result ends
            // the request here with no task and no file move.
            if (e.Error != null || (int)e.Result != 0)
                return;
            if (xml.titles == "0")
            {
                // A plain video request: one task starting at dtBegin with the requested camera,
                // after which the request file is moved to the success folder.
                addVideoTask(xml, xml.dtBegin, xml.cam);
                finishQuery(xml, AppSettings.Instance.QueryPathOutSuccess);
                return;
            }
            // First throws if the request names an object id that is not in atm_list.
            var atm = DbConnector.Instance.MonitorSstvContext.atm_list.First(a => a.Terminal_id == xml.objectId);
            SearchWorker search;
            try
            {
                search = new SearchWorker(AppSettings.Instance.DestinationIpPoint,
                    String.Format(Stuff.ANSWER_FILE_PATTERN, AppSettings.Instance.DownloadPath, AppSettings.Instance.SecureCode), AppSettings.Instance.ReceiveTimeout);
            }
            catch (VideosrvLinkException ex)
            {
                // Нет связи с VIDEOSRV: поиск не состоялся, очередь идёт дальше
                searchFailed(xml, ex.Message);
                return;
            }
            // The search gets its own Clone of the settings, which searchWorker_RunWorkerCompleted
            // later reads back.
            search._xmlSettings = (XmlSettings)xml.Clone();
            search.SetXmlParams(atm.Name, atm.CamCnt);
            search.RunWorkerCompleted += searchWorker_RunWorkerCompleted;
            // Occupying the slot before starting keeps tmrQuery_Tick from launching another scan
            // while this search runs.
            _queryWorker = search;
            Stuff.LogEx(String.Format("{0} Search of \"{1}\" from {2} to {3}", xml.fileNameXml, xml.titles,
                xml.dtBegin.ToString(Stuff.XmlDatetimeFormat), xml.dtEnd.ToString(Stuff.XmlDatetimeFormat)));
            search.RunWorkerAsync(new SearchRequest
            {
                NumbATM = xml.objectId, SecureCode = AppSettings.Instance.SecureCode, DateFrom = xml.dtBegin, DateTo = xml.dtEnd, Text = xml.titles
            });
        }

        /// <summary>
        /// Найденные титры (строки файла ответа: время;объект;камера;текст) становятся задачами на видео с камеры Cam
        /// (при Cam = 0 - с камеры титра); без находок задача с DateTimeBegin ставится только при OnlyWithTitles = 0
        /// </summary>
        private void searchWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _queryWorker = null;
            var search = (SearchWorker)sender;
            var xml = search._xmlSettings;
            search.Dispose();
            // A result counts as success only with no error, no cancellation, and a DataResponse
            // whose code is RESULT_SUCCESS.
            if (e.Error != null || e.Cancelled || !(e.Result is DataResponse) || ((DataResponse)e.Result).RespCode != ResponseCode.RESULT_SUCCESS)
            {
                // The reason is chosen in this order: the exception message, the cancellation
                // text, the decoded response code, or the raw Result object itself.
                searchFailed(xml, e.Error != null ? e.Error.Message : e.Cancelled ? Resources.MES_SEARCH_CANCELLED
                    : e.Result is DataResponse ? ResponseCodeHelper.DecodeResponseCode(((DataResponse)e.Result).RespCode) : e.Result);
                return;
            }
            // Lines with fewer than three fields are dropped. The result file is deleted right
            // after reading, whether or not any title was found.
            var found = File.ReadAllLines(search.ResultFileName).Select(l => l.Split(';')).Where(f => f.Length > 2).ToList();
            File.Delete(search.ResultFileName);
            Stuff.LogEx(String.Format("{0} Titles found: {1} ({2}, cameras: {3})", xml.fileNameXml, found.Count, search.ObjName, search.ObjCamCnt));
            foreach (var f in found)
            {
                int cam;
                // A camera field that does not parse leaves cam at 0. With xml.cam set to 0 and a
                // field of "2", the task uses camera 2; with xml.cam set to 4, every task uses
                // camera 4.
                int.TryParse(f[2], out cam);
                // ParseExact throws if the time field does not match Stuff.VHostDatetimeFormat.
                addVideoTask(xml, DateTime.ParseExact(f[0], Stuff.VHostDatetimeFormat, CultureInfo.InvariantCulture), xml.cam != 0 ? xml.cam : cam);
            }
            // One task per found title. With no hits, a single task at dtBegin is added only when
            // onlyWithTitles is 0; otherwise the request still succeeds with no task.
            if (!found.Any() && xml.onlyWithTitles == 0)
                addVideoTask(xml, xml.dtBegin, xml.cam);
            Stuff.SaveInfoAboutTitle(xml.titles, _titles);
            finishQuery(xml, AppSettings.Instance.QueryPathOutSuccess);
        }

        /// <summary>
        /// Задача на видео длительностью Length (не более DurationMax) с камеры cam, начинается в DateTimeExecute
        /// </summary>
        private void addVideoTask(XmlSettings xml, DateTime cameraTime, int cam)
        {
            var atm = DbConnector.Instance.MonitorSstvContext.atm_list.First(a => a.Terminal_id == xml.objectId);
            var cameras = Stuff.GetObjectCameraList(xml.objectId).ToList();
            // cam is a 1-based index into the object's camera list. A value of 0, a negative value
            // or one past the list gives an empty camera name.
            var camera = cam > 0 && cam <= cameras.Count ? cameras[cam - 1] : String.Empty;
            int cameraId;
            // The camera id is the last value read from the name through the CAMERA_NUMBER_CAPTION
            // pattern; an empty name or a parse failure leaves it at 0.
            int.TryParse(Stuff.ReverseStringFormat(Stuff.CAMERA_NUMBER_CAPTION, camera).LastOrDefault(), out cameraId);
            var task = new DlTasks
            {
                TaskID = Guid.NewGuid(),
                ClientID = AppSettings.Instance.ClientId,
                AtmID = xml.objectId,
                AtmName = atm.Name,
                Type = (int)TaskType.Video,
                Status = (int)TaskStatus.Waiting,
                CreatedAt = DateTime.Now,
                ShouldStartAt = xml.dtExec,
                CameraNum = cam,
                CameraID = cameraId,
                CameraName = camera,
                CameraTime = cameraTime,
                Path = String.Empty,
                OpenImmediately = 0,
                Timeout = AppSettings.Instance.ReceiveTimeout,
                Duration = Math.Min(xml.length, AppSettings.Instance.DurationMax)
            };
            DbConnector.Instance.MonitorSstvContext.DlTasks.AddObject(task);
            // Each call saves and refreshes on its own, so a search with many hits saves once per
            // hit.
            DbConnector.Instance.MonitorSstvContext.SaveChanges();
            Stuff.LogEx(String.Format("{0} Task {1}: camera {2}, {3}, {4} s, start at {5}", xml.fileNameXml, task.TaskID, cam,
                cameraTime.ToString(Stuff.XmlDatetimeFormat), task.Duration, xml.dtExec.ToString(Stuff.XmlDatetimeFormat)));
            refreshGrid();
        }

        /// <summary>
        /// Поиск не состоялся: причина - в журнал запросов, запрос - в OutFail
        /// </summary>
        private void searchFailed(XmlSettings xml, object reason)
        {
            Stuff.LogEx(String.Format("{0} Search failed: {1}", xml.fileNameXml, reason), true);
            finishQuery(xml, AppSettings.Instance.QueryPathOutFail);
        }

        private void finishQuery(XmlSettings xml, string folder)
        {
            // The request file leaves the in-work folder for the success or the fail folder.
            Stuff.FileMove(xml.fileNameXml, AppSettings.Instance.QueryPathInWork, folder);
            // The status line is written with the error flag whenever the target is not the
            // success folder.
            Stuff.LogEx(String.Format("{0} Status: {1}", xml.fileNameXml, folder == AppSettings.Instance.QueryPathOutSuccess ? "Success" : "Fail"),
                folder != AppSettings.Instance.QueryPathOutSuccess);
        }

        #endregion

        private void FrmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Выход: новые задачи не запускаются, все идущие останавливаются без ожидания ответа VIDEOSRV
            tmrTasks.Stop();
            // Stopping both timers first means no new download or queue request starts while the
            // running ones are shut down.
            tmrQuery.Stop();
            // Abort is called on every running worker before any waiting begins.
            foreach (var worker in _workers.Values)
                worker.Abort();
            // Программа завершается после того, как задачи запишут свою остановку (не дольше STOP_WORKERS_TIMEOUT)
            for (var sw = Stopwatch.StartNew(); _workers.Count > 0 && sw.Elapsed.TotalSeconds < STOP_WORKERS_TIMEOUT; System.Threading.Thread.Sleep(50))
                Application.DoEvents();
        }

        /// <summary>
        /// Upper limit, in seconds, on how long closing waits for running downloads.
        /// </summary>
        private const int STOP_WORKERS_TIMEOUT = 30;

        private void FrmMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Цикл сообщений запущен без формы: закрытие окна завершает программу
            Application.Exit();
        }

        /// <summary>
        /// One shared log4net logger for all instances of the form.
        /// </summary>
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(FrmMain));
    }
}
