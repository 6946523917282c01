/*
 * Sends one search request to a video server over a socket, then waits first for the server's
 * answer and then for the result file to appear on disk. OnDoWork reads the SearchRequest from the
 * worker argument, receiveAnswer polls the socket in 50 ms steps, and waitForFile polls
 * File.Exists at the same rate. A single timer guards both waits: when it fires, timeIsOut sets
 * TimedOut and asks for cancellation, and the next poll sends a stop message and marks the run
 * cancelled. Otherwise the result is a message string on a bad request or link error, or else the
 * last DataResponse.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using DRAREREX.VideosrvLibrary;
using System.IO;
using log4net;
using System.Diagnostics;
using System.Timers;
using System.ComponentModel;

namespace DRAREREX.videosrv_e
{
    public class SearchWorker : BackgroundWorker
    {
        private const int WAIT_FILE_SPIN = 50;

        private readonly SocketClient _vhostClient;
        private SearchRequest _request;
        private DataResponse _answer;
        private readonly string _resultFileName;
        /// <summary>
        /// Started at the beginning of each wait and stopped when that wait ends; starting a
        /// stopped System.Timers.Timer counts the full interval again, so the answer and the file
        /// each get the whole timeout.
        /// </summary>
        private readonly System.Timers.Timer _timeoutTimer;

        public XmlSettings _xmlSettings;
        private string _objName;
        private int _objCamCnt;

        private static readonly ILog _log = LogManager.GetLogger(typeof(SearchWorker));
        /// <summary>
        /// Set only by timeIsOut, which runs on a timer thread, so a run cancelled by timeout can
        /// be told apart from one cancelled by other CancelAsync callers.
        /// </summary>
        public volatile bool TimedOut;

        public SearchRequest Request
        {
            get { return _request; }
        }

        public string ResultFileName
        {
            get { return _resultFileName; }
        }

        public string ObjName
        {
            get { return _objName; }
        }

        public int ObjCamCnt
        {
            get { return _objCamCnt; }
        }

        public SearchWorker(IPEndPoint searchHost, string filename, double timeout)
        {
            WorkerSupportsCancellation = true;
            // timeout is in seconds: 30 gives a 30000 ms interval.
            _timeoutTimer = new System.Timers.Timer(timeout*1000);
            _timeoutTimer.Elapsed += timeIsOut;
            _timeoutTimer.Stop();
            // SocketClient connects in its constructor, so this constructor throws
            // VideosrvLinkException when the server is unreachable.
            _vhostClient = new SocketClient(searchHost);            
            _resultFileName = filename;
        }

        public void SetXmlParams(string objName
                                , int objCamCnt)
        {
            _objName = objName;
            _objCamCnt = objCamCnt;
        }

        protected override void Dispose(bool disposing)
        {
            if (_vhostClient != null) _vhostClient.Dispose();
            if (disposing) _timeoutTimer.Dispose();
            base.Dispose(disposing);
        }

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            _log.Debug("Search begins");
            try
            {
                // A wrong argument type throws InvalidCastException here, and the run ends with a
                // message string.
                _request = (SearchRequest)e.Argument;
            }
            catch (Exception parsingEx)
            {
                _log.Error("Search request has unknown format, can't send that request. Search will be cancelled.", parsingEx);
                e.Result = DRAREREX.videosrv_e.Properties.Resources.MES_SEARCH_REQ_INVALID;
                return;
            }

            bool repFound = false;
            try
            {
                _vhostClient.SendMessage(_request.ToByteArray());
                repFound = receiveAnswer(ref e);
            }
            catch (VideosrvLinkException ex)
            {
                // Connect, send and receive failures all arrive as VideosrvLinkException; the
                // result is its message plus a cancelled note.
                e.Result = String.Format("{0}\n{1}", ex.Message, DRAREREX.videosrv_e.Properties.Resources.MES_REQUEST_CANCELLED);
                return;
            }
            // Without a success answer, e.Result already holds the server's answer, or the run is
            // marked cancelled.
            if (!repFound) return;

            if (!waitForFile(ref e)) return;            
            e.Result = _answer;
        }

        private void timeIsOut(object source, ElapsedEventArgs e)
        {
            var timer = source as System.Timers.Timer;
            double timeoutDebug = 0;
            if (timer != null)
            {
                timer.Stop();
                timeoutDebug = timer.Interval;
            }
            TimedOut = true;
            _log.Debug(string.Format("Cancel search because time is out, timeout is {0} millisec",timeoutDebug));
            // CancelAsync only sets CancellationPending; the polling loops act on it at their next
            // pass.
            CancelAsync();
        }

        private void cancel(ref DoWorkEventArgs e)
        {
            _log.Debug("Now lets send stop message to videosrv and cancel search");
            try
            {
                try
                {
                    _vhostClient.SendMessage(new StopDownloadMessage(_request.NumbATM, AppSettings.Instance.SecureCode, 0).ToByteArray());
                    _log.Info("Stop message sent");
                }
                catch (Exception ex)
                {
                    _log.Error("Can't send stop message", ex);
                }
            }
            finally
            {
                // In finally so the run is marked cancelled even if building or sending the stop
                // message throws.
                e.Cancel = true; 
            }
        }

        private bool receiveAnswer(ref DoWorkEventArgs e)
        {
            bool alreadyWaiting = false;
            byte[] buffer;
            _timeoutTimer.Start();
            do
            {
                // Seen only between reads, so a timeout takes effect after the current read
                // returns.
                if (CancellationPending)
                {
                    cancel(ref e); 
                    return false;
                }

                // The buffer size comes from the DataResponse struct layout. ReceiveMessage
                // returns null when zero bytes are read; it waits at most WAIT_FILE_SPIN ms, so the
                // cancel flag set by the timer is checked above while the server stays silent.
                buffer = _vhostClient.ReceiveMessage(Marshal.SizeOf(_answer), WAIT_FILE_SPIN);
                if (buffer == null) continue;
                _answer = DataResponse.Parse(buffer);

                // Looks like our videosrv_e sometimes receives answer twice. Will ignore further occurences.
                if (_answer.RespCode != ResponseCode.RESULT_ERROR_WAITING || !alreadyWaiting)
                {
                    // Logs the first answer of a series of RESULT_ERROR_WAITING answers and every
                    // other answer; repeated waiting answers loop on silently.
                    _log.Debug(string.Format("Received answer [{0}]: {1}", ResponseCodeHelper.DecodeResponseCode(_answer.RespCode), _answer));
                    _log.Debug(string.Format("Received message:\n{0}", Stuff.HexDump(buffer, 16)));
                    alreadyWaiting = (_answer.RespCode == ResponseCode.RESULT_ERROR_WAITING);
                }
            } while (buffer == null || _answer.RespCode == ResponseCode.RESULT_ERROR_WAITING);
            // Any answer other than RESULT_ERROR_WAITING ends the loop; only RESULT_SUCCESS lets
            // the search go on to the file wait.
            _timeoutTimer.Stop();
            if (_answer.RespCode != ResponseCode.RESULT_SUCCESS)
            {
                _log.Debug(ResponseCodeHelper.DecodeResponseCode(_answer.RespCode));
                e.Result = _answer;
                return false;
            }
            return true;
        }

        private bool waitForFile(ref DoWorkEventArgs e)
        {
            bool logWaitingAlready = false;
            _timeoutTimer.Start();
            while (true)
            {
                if (CancellationPending)
                {
                    cancel(ref e); 
                    return false;                    
                }
                
                // Presence alone counts: the loop ends as soon as the path exists.
                if (File.Exists(_resultFileName))
                {
                    _timeoutTimer.Stop();
                    _log.Debug("Result file found");
                    break;
                }

                if (!logWaitingAlready)
                {
                    _log.Debug("Waiting for result file");
                    logWaitingAlready = true;
                }
                Thread.Sleep(WAIT_FILE_SPIN);
            }

            return true;
        }
    }
}
