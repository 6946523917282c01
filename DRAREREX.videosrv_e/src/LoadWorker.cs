/*
 * Runs one video or frame download on a background thread and mirrors its progress into the
 * matching DlTasks database row. OnDoWork resets the row and sends the download request through
 * the socket client. It then runs three stages in order: receiveAnswer waits for the remote side
 * to accept and report a size, waitWhileLoading watches a temp file grow, and waitWhileTaskUnpack
 * polls for the final folder or file before the row is marked Done. A stage that returns false has
 * already stored its own status, and the chain stops. Two timers and Abort all act through the
 * worker's cancellation flag, which the polling loops turn into a stop message and a Paused or
 * NetworkError status via cancel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using EntityModelCodeGenerator;
using DRAREREX.videosrv_e.Properties;
using DRAREREX.VideosrvLibrary;
using log4net;

namespace DRAREREX.videosrv_e
{
    /// <summary>
    /// Представляет собой отдельную задачу для выполнения закачки файлов, запускается и выполняется в отдельном потоке
    /// </summary>
    class LoadWorker : BackgroundWorker {
        /// <summary>
        /// Reported when waitWhileTaskUnpack finds the final path; every other report uses the
        /// row's Progress value.
        /// </summary>
        private const int PROGRESS_DONE = 100; // Представляет собой 100%, используется для репортов
        /// <summary>
        /// Passed to Thread.Sleep after the row is marked Done, so the call only gives up the rest
        /// of the time slice.
        /// </summary>
        private const int VIDEOSRV_RELEASE_TIMEOUT = 0; // 0 - отменяет ожидание от videosrv
        private const int UNPACKING_SPIN_WAIT = 50; // Промежуток времени (в мс), который ожидается, пока временый файл выгрузится по указанному в пути назначения пути (rename)
        private const int LOADING_SPIN_WAIT = 100; // Промежуток времени между обработками флага остановки и закачкой файла
        /// <summary>
        /// Interval in seconds of _downloadFileTimer, so 120 becomes 120000 ms. waitWhileLoading
        /// restarts the timer each time the temp file grows, so the limit applies to a stall, not
        /// to the whole download.
        /// </summary>
        private const int DOWNLOADING_FILE_TIMEOUT = 120; // Таймаут, по истению которого, если закачка не началась, задача не будет считаться закоченной
        /// <summary>
        /// Used twice in cancel: it is sent inside the stop message in normal mode, and multiplied
        /// by 1000 it gives the 30000 ms wait for the reply. Fast cancel mode sends 0 instead.
        /// </summary>
        private const int STOP_TASK_TIMEOUT = 30; // Таймаут, в течении которого ожидается завершение обработки задания при остановке задачи СТВ
        /// <summary>
        /// After an EntityException, the handler in OnDoWork retries storing the failure status at
        /// this pace, in ms, until a pass succeeds.
        /// </summary>
        private const int ERROR_HANDLE_SPIN_WAIT = 5000; // Промежуток времени между попытками обработать текущую задачу при остановке в экстренном режиме
        /// <summary>
        /// Slept in ms at the start of waitWhileLoading, before the row is switched to Downloading.
        /// </summary>
        private const int DELAY_BEFORE_DOWNLOADING = 2000; // Задержка перед закачкой файла
        private static readonly ILog _log = LogManager.GetLogger(typeof(LoadWorker));
        private readonly SocketClient _vhostClient;
        private readonly Guid _taskId;
        /// <summary>
        /// Identifies the DlTasks row that every read of dlTask looks up.
        /// </summary>
        public Guid TaskId {
            get { return _taskId; }
        }
        /// <summary>
        /// Set from the worker argument in OnDoWork; cancel reads NumbATM from it for the stop
        /// message.
        /// </summary>
        private DownloadQuery _request;
        /// <summary>
        /// Last reply parsed from the socket; receiveAnswer and ShowProgressForCSK read RespCode,
        /// CamId and ErrorMsg from it.
        /// </summary>
        private DataResponse _answer;
        /// <summary>
        /// Limits the wait in receiveAnswer for a decisive reply; its interval comes from the
        /// constructor's timeout in seconds.
        /// </summary>
        private readonly System.Timers.Timer _getResponseTimer;
        /// <summary>
        /// Watchdog for a stalled temp file in waitWhileLoading; it shares the timeIsOut handler
        /// with _getResponseTimer.
        /// </summary>
        private readonly System.Timers.Timer _downloadFileTimer;
        /// <summary>
        /// Total size taken from the AVISIZE reply. Zero means no size was given, and then
        /// waitWhileLoading skips its polling loop entirely.
        /// </summary>
        private int _totalSize;
        /// <summary>
        /// Temp file path composed in waitWhileLoading and checked again in waitWhileTaskUnpack, so
        /// the loading stage must run first.
        /// </summary>
        private string _tempFilename;
        /// <summary>
        /// Final folder or file stem found by waitWhileTaskUnpack; it stays empty while nothing is
        /// found.
        /// </summary>
        private string _unpackedPath;
        /// <summary>
        /// Starts as the row's BytesReceived. Afterwards it holds the temp file length in KB (bytes
        /// divided by 1024), which is compared against _totalSize.
        /// </summary>
        private float _loaded;
        /// <summary>
        /// Set on a timer thread by timeIsOut and never cleared. The polling loops read it to tell
        /// a timeout (NetworkError) from a user cancel (Paused).
        /// </summary>
        private bool _timedOut;
        private IPEndPoint _vHost;
        /// <summary>
        /// Set once by Abort. It makes cancel skip the Stopping status, send a zero timeout and not
        /// wait for a reply.
        /// </summary>
        private bool _fastCancelMode;
        /// <summary>
        /// Milliseconds slept at the start of OnDoWork.
        /// </summary>
        private readonly int _delayBeforeStart;

        /// <summary>
        /// timeout is in seconds and is scaled by 1000 for the response timer; for example, 45
        /// gives a 45000 ms limit. Both timers start out stopped and are only started by
        /// receiveAnswer and waitWhileLoading. Progress reporting and cancellation are enabled
        /// because the loops call ReportProgress and poll CancellationPending.
        /// </summary>
        public LoadWorker(IPEndPoint vHost, Guid taskId, double timeout, int delayBeforeStart = 0) {
            WorkerReportsProgress = true;
            WorkerSupportsCancellation = true;

            _vHost = vHost;
            _vhostClient = new SocketClient(vHost);
            _taskId = taskId;
            _delayBeforeStart = delayBeforeStart;
            _getResponseTimer = new System.Timers.Timer(timeout * 1000);
            _getResponseTimer.Elapsed += timeIsOut;
            _getResponseTimer.Stop();
            _downloadFileTimer = new System.Timers.Timer(DOWNLOADING_FILE_TIMEOUT * 1000);
            _downloadFileTimer.Elapsed += timeIsOut;
            _downloadFileTimer.Stop();
            _log.Debug("Task created");
        }

        /// <summary>
        /// Looks the row up through the shared context on every read and throws if no row has this
        /// TaskID. Assignments made through separate reads reach the database only through the
        /// SaveChanges calls that follow them.
        /// </summary>
        private DlTasks dlTask {
            get { return DbConnector.Instance.MonitorSstvContext.DlTasks.First(r => r.TaskID == _taskId); }
        }

        /// <summary>
        /// The socket client is disposed on both dispose paths; the two timers are disposed only
        /// when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (_vhostClient != null) {
                _vhostClient.Dispose();
            }
            if (disposing) {
                _getResponseTimer.Dispose();
                _downloadFileTimer.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs on the worker thread. The steps are strictly ordered: reset the row, send the
        /// request, then the reply, loading and unpack stages. Only EntityException is handled
        /// here; any other exception leaves OnDoWork and ends the work with an error.
        /// </summary>
        protected override void OnDoWork(DoWorkEventArgs e) {
            try {
                // Ждать один шаг перед запуском
                Thread.Sleep(_delayBeforeStart);

                // Обновление статусов задачи до начала закачки
                dlTask.Status = (int) TaskStatus.Created;
                dlTask.Description = String.Empty;
                dlTask.Path = String.Empty;
                // Clears any Path and Description left from an earlier run before the request is
                // sent.
                DbConnector.Instance.MonitorSstvContext.SaveChanges();
                // Форсировать обновление в таблице
                forceRefreshTask();

                // Подготовить данные задачи из очереди
                try {
                    // An argument of another type throws InvalidCastException here, which the
                    // catch turns into the Unknown status.
                    _request = (DownloadQuery) e.Argument;
                }
                catch (Exception ex) {
                    _log.Error("Load request has unknown format, can't send that request. Load will be cancelled.", ex);
                    dlTask.Status = (int) TaskStatus.Unknown;
                    dlTask.Description = Resources.MES_LOAD_REQUEST_INVALID;
                    DbConnector.Instance.MonitorSstvContext.SaveChanges();
                    // Returns without setting e.Cancel, so the worker completes as not cancelled
                    // while the row stays in Unknown.
                    return;
                }

                // Отправляем запрос на загрузку
                _vhostClient.SendMessage(_request.ToByteArray());
                // The request is sent once; nothing below resends it.
                _log.Debug("Sent request: " + _request);

                // Ожидает достижения размера файла на закачку, выкидывает по таймауту (с получением первого ответа).
                // Ответы приходят сразу как только закачка начнется
                if (!receiveAnswer(ref e)) {
                    // receiveAnswer has already stored Paused, NetworkError, Waiting,
                    // FinancialWait or Unknown on the row.
                    return;
                }

                // Ожидает достижения размера файла (promежуточные ответы не приходят)
                if (!waitWhileLoading(ref e)) {
                    // waitWhileLoading has already stored Paused, NetworkError or FinancialWait on
                    // the row.
                    return;
                }
                _log.Debug("Temp file checked: " + _tempFilename);

                // Ожидает когда закачанный временный файл разпакуется в итоговый путь назначения

                if (!waitWhileTaskUnpack(ref e)) {
                    // Only a cancel ends this stage early; it has no timeout of its own.
                    return;
                }

                _log.Debug("Unpacked: " + _unpackedPath);

                // Если файл разпакован - задача выполнена, сохраняем в БД путь к итоговому файлу
                dlTask.Status = (int)TaskStatus.Done;
                // For a task type other than Request or Frame, no folder is checked, so the row is
                // marked Done with an empty Path.
                dlTask.Path = _unpackedPath;
                DbConnector.Instance.MonitorSstvContext.SaveChanges();

                // Отдадим возможность слушателю событий закончить обработку
                Thread.Sleep(VIDEOSRV_RELEASE_TIMEOUT);
            }
            catch (EntityException ex)
            {
                // A row lookup or SaveChanges failed. The loop below retries storing the failure
                // status until it is stored.
                _log.Error(String.Format("Possible DB connection lost, EntityException catched, TaskID: {0}", TaskId), ex);
                // Each pass reruns the whole cancel sequence, stop message included, so the stop
                // may be sent more than once. A throw anywhere, including from cancel's own final
                // SaveChanges, is swallowed and retried after ERROR_HANDLE_SPIN_WAIT.
                while (true)
                {
                    try
                    {
                        dlTask.Description = DRAREREX.videosrv_e.Properties.Resources.MES_ERR_CANT_CONNECT_TO_DB;
                        DbConnector.Instance.MonitorSstvContext.SaveChanges();
                        // Leaves the row in NetworkError and sets e.Cancel.
                        cancel(ref e, TaskStatus.NetworkError);
                        forceRefreshTask();
                        _log.Info(String.Format("Successfully stoped task and saved status to db, ID: {0}", TaskId));
                        break;
                    }
                    catch
                    {
                    }
                    Thread.Sleep(ERROR_HANDLE_SPIN_WAIT);
                }
            }
        }

        /// <summary>
        /// Переводит задачу в режим отмены, высывает соответствующий статус, отправляет сообщение об остановке в videosrv
        /// </summary>
        private void cancel(ref DoWorkEventArgs e, TaskStatus newStatus) {
            _log.Debug("Now lets send stop message to videosrv and cancel task");

            // Normal mode stores and reports Stopping before the stop message goes out; fast mode
            // goes straight to sending.
            try {
                // Статус "Отмена"
                if (!_fastCancelMode) {
                    dlTask.Status = (int) TaskStatus.Stopping;
                    DbConnector.Instance.MonitorSstvContext.SaveChanges();
                    // Форсировать обновление в таблице
                    forceRefreshTask();
                }

                // The last argument is the stop timeout in seconds handed to the remote side: 0 in
                // fast mode, 30 otherwise.
                StopDownloadMessage smsg = _fastCancelMode ? new StopDownloadMessage(_request.NumbATM, AppSettings.Instance.SecureCode, 0)
                                               : new StopDownloadMessage(_request.NumbATM, AppSettings.Instance.SecureCode, STOP_TASK_TIMEOUT);
                _vhostClient.SendMessage(smsg.ToByteArray());
                _log.Info("Stop message sent");

                // Если идет остановка задачи, то ожидаем подтверждения о результате остановки в течении заданного таймаута
                if (!_fastCancelMode) {
                    // _answer is a struct, so Marshal.SizeOf gives the fixed reply length even
                    // before any reply has been parsed.
                    // Waits up to 30000 ms. A null result means no reply came in time, and the
                    // task still ends with newStatus.
                    byte[] bytesAnswer = _vhostClient.ReceiveMessage(Marshal.SizeOf(_answer), STOP_TASK_TIMEOUT * 1000);

                    if (bytesAnswer != null) {
                        _answer = DataResponse.Parse(bytesAnswer);
                        // Only an unexpected code is decoded and logged; the reply never changes
                        // newStatus.
                        if (_answer.RespCode != (int) ResponseCodes.TASK_STOP_SUCCESEFULLY) {
                            _log.Debug(String.Format("Received answer [{0}]: {1}", ResponseCodeHelper.DecodeResponseCode(_answer.RespCode), _answer));
                        }
                        _log.Debug(String.Format("Received message:\n{0}", bytesAnswer.HexDump()));
                    }
                    else {
                        _log.Info(String.Format("No response in time ({0}) sec.", STOP_TASK_TIMEOUT));
                    }
                }
            }
            catch (System.Exception ex) {
                _log.Error("Can't send stop message", ex);
            }
            finally {
                // Runs even when sending or waiting threw, so the row gets newStatus and the
                // worker is marked cancelled in that case too.
                dlTask.Status = (int) newStatus;
                DbConnector.Instance.MonitorSstvContext.SaveChanges();
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Handler for both timers, raised on a thread-pool thread rather than the worker thread.
        /// It only stops the firing timer, sets _timedOut and requests cancellation; the polling
        /// loop that sees CancellationPending does the rest. Interval is in ms, so the download
        /// timer logs 120000.
        /// </summary>
        private void timeIsOut(object source, System.Timers.ElapsedEventArgs e) {
            // Таймаут выйшел - отменим текущую задачу в backgroundworker'е
            System.Timers.Timer t = source as System.Timers.Timer;
            double timeout = 0;
            if (t != null) {
                t.Stop();
                timeout = t.Interval;
            }
            // Set before CancelAsync, so a loop that sees the cancel flag already finds _timedOut
            // true.
            _timedOut = true;
            _log.Debug(String.Format("Cancel task because time is out, timeout is {0} millisec", timeout));
            CancelAsync();
        }

        /// <summary>
        /// Polls for replies until one decides the outcome. LOAD_STARTED replies are progress
        /// packets and keep the loop going. CMD_COMPLETED_OK stores the size and camera and returns
        /// true, and any other code maps to a status and returns false. Progress packets do not
        /// restart _getResponseTimer, so its limit covers the whole stage and ends it as
        /// NetworkError.
        /// </summary>
        private bool receiveAnswer(ref DoWorkEventArgs e) {
            // Lets only the first of a run of LOAD_STARTED packets be logged; for example, the
            // replies LOAD_STARTED, LOAD_STARTED, CMD_COMPLETED_OK log the first and the third.
            bool alreadyLoading = false;
            _totalSize = 0;
            _getResponseTimer.Start();
            while (true) {
                // Если задача получила флаг остановки, то возвращаем досрочное завершение
                if (CancellationPending) {
                    _getResponseTimer.Stop();
                    if (!_timedOut) {
                        _log.Debug("User has cancelled task");
                        // A user cancel or Abort leaves the row Paused.
                        cancel(ref e, TaskStatus.Paused);
                    }
                    else {
                        dlTask.Description = DRAREREX.videosrv_e.Properties.Resources.MES_ERR_TIME_IS_OUT;
                        DbConnector.Instance.MonitorSstvContext.SaveChanges();
                        cancel(ref e, TaskStatus.NetworkError);
                    }
                    return false;
                }
                // Waits for a reply at most LOADING_SPIN_WAIT ms at a time: the timer only sets the
                // cancel flag, which is checked above between the waits.
                byte[] bytesAnswer = _vhostClient.ReceiveMessage(Marshal.SizeOf(_answer), LOADING_SPIN_WAIT);
                if (bytesAnswer == null) {
                    continue;
                }
                _answer = DataResponse.Parse(bytesAnswer);
                if (_answer.RespCode != (int) ResponseCodes.LOAD_STARTED || !alreadyLoading) {
                    _log.Debug(String.Format("Received answer [{0}]: {1}", ResponseCodeHelper.DecodeResponseCode(_answer.RespCode), _answer));
                    _log.Debug(String.Format("Received message:\n{0}", bytesAnswer.HexDump()));
                    alreadyLoading = (_answer.RespCode == (int) ResponseCodes.LOAD_STARTED);
                }
                // Если вышел ответ, отличный от загрузки, то возвращаем процедуру досрочного окончания
                if (_answer.RespCode != (int) ResponseCodes.LOAD_STARTED) {
                    // A decisive reply stops the response timer before any database work.
                    _getResponseTimer.Stop();
                    if (_answer.RespCode == (int)ResponseCodes.CMD_COMPLETED_OK) {
                        _log.Debug("try to parse total size");
                        // The first value returned for the AVISIZE{0} pattern is parsed as the
                        // total size; for example, "2048" sets _totalSize to 2048. A non-numeric
                        // value makes int.Parse throw FormatException, which OnDoWork does not
                        // catch.
                        List<String> avisize = Stuff.ReverseStringFormat("AVISIZE{0}", _answer.ErrorMsg, true).ToList();
                        if (avisize.Any()) {
                            _totalSize = int.Parse(avisize.First());
                            _log.Debug("Total size is " + _totalSize.ToString(CultureInfo.InvariantCulture));
                            dlTask.BytesTotal = _totalSize;
                        }
                        else {
                            // Для камер последних прошивок можно не ждать
                            if (dlTask.Type == (int) DownloadQueryType.Request) {
                                // Если нет avisize - ошибка
                                _log.Error("Can't parse avi size from message");
                                // Only Request tasks fail without a size. Other types continue
                                // with _totalSize 0, so waitWhileLoading skips its loop. The
                                // Description is stored by the SaveChanges calls inside cancel.
                                dlTask.Description = DRAREREX.videosrv_e.Properties.Resources.MES_CANT_PARSE_FILE_SIZE;
                                cancel(ref e, TaskStatus.NetworkError);
                                return false;
                            }
                        }
                        // A task created without a camera takes the camera ID from the reply.
                        if (dlTask.CameraID == 0) {
                            _log.Debug(String.Format("Camera is unknown, get ID from answer: {0}", _answer.CamId));
                            dlTask.CameraID = _answer.CamId;
                        }
                        DbConnector.Instance.MonitorSstvContext.SaveChanges();
                        // Leaves the loop with the row already saved; the method then returns
                        // true.
                        break;
                    }
                    // Busy and missing-resource codes put the task back to Waiting, FINANCIAL_WAIT
                    // maps to FinancialWait, and anything else maps to Unknown. In all three cases
                    // e.Cancel stays false.
                    switch ((ResponseCodes) _answer.RespCode) {
                    case ResponseCodes.VHOST_BUSY:
                    case ResponseCodes.CAM_BUSY:
                    case ResponseCodes.WRONG_CAM_ID:
                    case ResponseCodes.NOT_ENOUGH_SPACE_IN_CYCLE_PARTITION:
                    case ResponseCodes.DIRECTORY_NOT_FOUND:
                        dlTask.Status = (int) TaskStatus.Waiting;
                        break;
                    case ResponseCodes.FINANCIAL_WAIT:
                        dlTask.Status = (int) TaskStatus.FinancialWait;
                        break;
                    default:
                        dlTask.Status = (int) TaskStatus.Unknown;
                        break;
                    }
                    dlTask.Description = ResponseCodeHelper.DecodeResponseCode(_answer.RespCode);
                    DbConnector.Instance.MonitorSstvContext.SaveChanges();
                    return false;
                }

                // After a LOAD_STARTED packet, the loop goes back to check cancellation and poll
                // again.
                ShowProgressForCSK();
            }
            return true;
        }

        /// <summary>
        /// For LOAD_STARTED packets the reply fields are reused: CamId carries the bytes received
        /// so far, and ErrorMsg carries the total when it parses as a number. A packet with CamId 0
        /// changes nothing.
        /// </summary>
        private void ShowProgressForCSK() {
            if (_answer.RespCode == (int) ResponseCodes.LOAD_STARTED && _answer.CamId > 0) {
                // Пакет информации о прогрессе
                dlTask.Status = (int) TaskStatus.Downloading;
                // Speed is the growth since the previous packet; for example, 1000 then 1500 gives
                // 500. A count that did not grow gives 0.
                dlTask.DownloadSpeed = _answer.CamId > dlTask.BytesReceived ? _answer.CamId - dlTask.BytesReceived : 0;
                dlTask.BytesReceived = _answer.CamId;
                int totalSize;
                if (Int32.TryParse(_answer.ErrorMsg, out totalSize)) {
                    dlTask.BytesTotal = totalSize;
                }
                DbConnector.Instance.MonitorSstvContext.SaveChanges();
                ReportProgress(dlTask.Progress);
            }
        }

        /// <summary>
        /// Polls every UNPACKING_SPIN_WAIT ms for the folder or file that the temp file ends up in,
        /// and stores it in _unpackedPath. It returns true once a candidate matches, or at once
        /// when no candidate was built. Only a cancel returns false, with the row left Paused.
        /// </summary>
        private bool waitWhileTaskUnpack(ref DoWorkEventArgs e) {
            _log.Debug("Let's see how temp file would unpack to destination folder");
            _unpackedPath = String.Empty;

            var folders = new List<string>();
            // Name of the intermediate file during unpacking; candidates are only checked once
            // neither it nor the temp file exists.
            string finalFilename = DownloadTaskHelper.GetFilename(dlTask, DownloadTempFileType.Unpacking);
            // Имя папки:
            // /media/drareRexDownload/AVI_REQ/<HOST_NAME>/<month>_<year>/<atm_id>_<cam_id>_<day>_<month>_<year>_<time>
            if (dlTask.Type == (int)DownloadQueryType.Request) {
                // A video has one candidate, built from the download root, this machine's name,
                // the camera date and time of day, the trimmed ATM ID and the camera ID.
                folders.Add(String.Format(DownloadTaskHelper.DEST_PATH_VIDEO_PATTERN, AppSettings.Instance.DownloadPath, Environment.MachineName,
                        dlTask.CameraTime.Date, dlTask.AtmID.Trim(), dlTask.CameraID, dlTask.CameraTime.TimeOfDay));
            }
            else if (dlTask.Type == (int)DownloadQueryType.Frame) {
                // Для кадров - для обоих типов
                foreach (String folder in DownloadTaskHelper.FramesDestinationSubfolders) {
                    // Frames get one candidate per frames subfolder; the first folder in which all
                    // frame files exist wins.
                    folders.Add(String.Format(DownloadTaskHelper.DEST_PATH_FRAMES_PATTERN, AppSettings.Instance.DownloadPath, folder,
                                                         Environment.MachineName, dlTask.CameraTime.Date));
                }
            }
            foreach (string folder in folders) {
                _log.Debug(String.Format("Destination path to check: {0}", folder));
            }
            _log.Debug("Renamed temp file would be named: " + finalFilename);

            bool allFramesExist;
            while (folders.Any() && _unpackedPath == string.Empty) {
                if (CancellationPending) {
                    _log.Debug("User has cancelled task");
                    cancel(ref e, TaskStatus.Paused);
                    return false;
                }
                // While either file still exists, unpacking is treated as still in progress.
                if (!(File.Exists(_tempFilename) || File.Exists(finalFilename))) {
                    if (dlTask.Type == (int)DownloadQueryType.Request) {
                        foreach (string folder in folders) {
                            // A video counts as unpacked when the path exists as a folder, or as a
                            // file with the video extension added.
                            if (Directory.Exists(folder) || File.Exists(folder + DownloadTaskHelper.DEST_FILE_VIDEO_EXTENSION)) {
                                _unpackedPath = folder;
                                ReportProgress(PROGRESS_DONE);
                                break;
                            }
                        }
                    }
                    else if (dlTask.Type == (int)DownloadQueryType.Frame) {
                        foreach (string folder in folders) {
                            allFramesExist = true;
                            foreach (string framesFilename in DownloadTaskHelper.GetFramesFilenames(dlTask)) {
                                // Once one file is missing, && skips the remaining File.Exists
                                // calls.
                                allFramesExist = allFramesExist && File.Exists(Path.Combine(folder, framesFilename));
                            }
                            // Все файлы нужно закопировать
                            if (allFramesExist) {
                                _unpackedPath = folder;
                                ReportProgress(PROGRESS_DONE);
                                break;
                            }
                        }
                    }
                }
                // Sleeps on every pass, including the one that finds the path.
                Thread.Sleep(UNPACKING_SPIN_WAIT);
            }
            return true;
        }

        /// <summary>
        /// Watches the temp file grow until its size in KB reaches _totalSize or the file
        /// disappears, updating BytesReceived, DownloadSpeed and progress on each pass.
        /// _downloadFileTimer ends the stage as NetworkError if the file stops growing for
        /// DOWNLOADING_FILE_TIMEOUT seconds, and a wait file ends it as FinancialWait.
        /// </summary>
        private bool waitWhileLoading(ref DoWorkEventArgs e) {
            Thread.Sleep(DELAY_BEFORE_DOWNLOADING);
            dlTask.Status = (int) TaskStatus.Downloading;
            // Форсировать обновление в таблице
            forceRefreshTask();

            _loaded = dlTask.BytesReceived;
            _log.Debug("Let's see how file loading, already loaded: " + _loaded);
            // If the row already shows the full size, for example a total of 100 with 100
            // received, _loaded becomes 99. The completion check below then does not end the loop
            // on the first pass.
            if (_totalSize > 0 && Math.Abs(_totalSize - _loaded) < 1) {
                    // Для кадров пишется процент закачки (+1), а суммарный объём не передаётся, нужно вычесть единицу
                    _loaded--;
            }
            _tempFilename = DownloadTaskHelper.GetFilename(dlTask, DownloadTempFileType.Loading);
            _log.Debug("Composed temp filename is: " + _tempFilename);
            // The presence of this file means the remote side is waiting for a financial
            // transaction.
            string waitFilename = DownloadTaskHelper.GetFilename(dlTask, DownloadTempFileType.Wait);

            Stopwatch sw = new Stopwatch();
            float totalLoaded = 0;
            _downloadFileTimer.Start();
            sw.Start();
            // With no total size, the loop does not run and the stage succeeds at once.
            while (_totalSize > 0) {
                if (CancellationPending) {
                    _log.Debug("Cancelled on waitWhileLoading");
                    _downloadFileTimer.Stop();
                    sw.Stop();
                    dlTask.DownloadSpeed = 0;
                    if (!_timedOut) {
                        _log.Debug("User has cancelled task");
                        cancel(ref e, TaskStatus.Paused);
                    }
                    else {
                        dlTask.Description = DRAREREX.videosrv_e.Properties.Resources.MES_ERR_TIME_IS_OUT;
                        DbConnector.Instance.MonitorSstvContext.SaveChanges();
                        cancel(ref e, TaskStatus.NetworkError);
                    }
                    return false;
                }
                if (File.Exists(waitFilename)) {
                    _log.Debug("Wait for financial transaction file found");
                    _downloadFileTimer.Stop();
                    sw.Stop();
                    // The wait file is deleted and no stop message is sent; e.Cancel marks the
                    // worker cancelled with the row in FinancialWait.
                    File.Delete(waitFilename);
                    dlTask.DownloadSpeed = 0;
                    dlTask.Status = (int) TaskStatus.FinancialWait;
                    dlTask.Description = DRAREREX.videosrv_e.Properties.Resources.MES_FINANCIAL_WAIT;
                    DbConnector.Instance.MonitorSstvContext.SaveChanges();
                    e.Cancel = true;
                    return false;
                }
                FileInfo file = new FileInfo(_tempFilename);
                // && binds tighter than ||. The loop ends when the temp file is gone while the
                // loading folder exists, or when the loaded KB are within 1 of the total.
                if (!file.Exists && Directory.Exists(AppSettings.Instance.VHostLoadingPath) || Math.Abs(_totalSize - _loaded) < 1)
                {
                    _downloadFileTimer.Stop();
                    sw.Stop();
                    _log.Debug("Break from loading cycle: file not exists or Math.Abs(_totalSize - _loaded) < 1.");
                    dlTask.DownloadSpeed = 0;
                    // On completion the row shows the full size, even if the last pass saw less.
                    dlTask.BytesReceived = _totalSize;
                    DbConnector.Instance.MonitorSstvContext.SaveChanges();
                    break; // Закачка завершена
                }
                // For example, a file of 512000 bytes gives 500 KB. The change since the previous
                // pass is added to totalLoaded for the speed figure.
                float current = file.Length/1024f;
                float loaded = (current - _loaded);
                totalLoaded += loaded;
                // Если файл закачивается дольше таймаута - останавливаем
                if (loaded > 0) {
                    // Restarting the timer resets its countdown, so only a stall of the full
                    // timeout cancels the task.
                    _downloadFileTimer.Stop();
                    _downloadFileTimer.Start();
                }
                double elapsedSeconds = sw.Elapsed.TotalSeconds;
                if (elapsedSeconds > 1) {
                    sw.Restart();
                    // For example, 300 KB over 1.5 s gives 200.0 KB/s. A negative figure, from a
                    // file that shrank, is stored as 0.
                    double speed = Math.Round((totalLoaded/elapsedSeconds), 1);
                    dlTask.DownloadSpeed = (speed > 0 ? speed : 0);
                    totalLoaded = 0;
                }
                _loaded = current;
                // Stored as whole KB, with the fraction truncated.
                dlTask.BytesReceived = (int)_loaded;
                DbConnector.Instance.MonitorSstvContext.SaveChanges();
                ReportProgress(dlTask.Progress);

                // Both the cancel check and the size update happen at most once per
                // LOADING_SPIN_WAIT ms.
                Thread.Sleep(LOADING_SPIN_WAIT);
            }
            return true;
        }

        /// <summary>
        /// Cancels without storing the Stopping status and without waiting for the remote side's
        /// reply; calls after the first do nothing. The loop that sees the flag records Paused
        /// unless a timer has already set _timedOut.
        /// </summary>
        public void Abort() {
            if (!_fastCancelMode) {
                _log.Debug("Lets abort task (_fastCancelMode)");
                _fastCancelMode = true;
                CancelAsync();
            }
        }

        /// <summary>
        /// Принудительное обновление закачки в таблице в закачкой из задачи (ReportProgress)
        /// </summary>
        private void forceRefreshTask() {
            // Форсировать обновление в таблице
            ReportProgress(dlTask.Progress);
        }
    }
}
