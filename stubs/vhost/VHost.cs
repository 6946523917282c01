// Заменитель (stand-in) видеосервера VIDEOSRV.EXE машины VHost, которого здесь нет. Принимает по TCP
// запросы videosrv_e (DownloadQuery, StopDownloadMessage, SearchRequest из DRAREREX.VideosrvLibrary),
// отвечает DataResponse и кладёт в папку экспорта файлы, которых ждут LoadWorker и SearchWorker:
// растущий временный файл Loading\<atm>_<cam>_<ddMMyy>_<hhmmssfff>.tmp, затем видео (AVI_REQ\...avi) или
// кадры (OTHER\...jpg) пустым содержимым; поиск - по строкам журнала (текстовый файл, параметр
// SearchJournal): "<dd.MM.yyyy HH:mm:ss>;<терминал>;<камера>;<текст>". Адрес, порт и папки - из
// HKLM\SOFTWARE\BraviZa\VHOST\VHostService, как их читает videosrv_e. Лицензии не проверяет.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DRAREREX.VideosrvLibrary;
using Microsoft.Win32;

namespace DRAREREX.Stubs
{
    /// <summary>
    /// Listens on the address and port read from the registry and serves each accepted client on
    /// its own background thread through Connection, which reads fixed-size requests and dispatches
    /// on their kind. A download runs on one more thread that reports progress in steps and grows a
    /// temporary file. It then moves that file into place as a video, or deletes it after writing
    /// empty frame files. A new download or a stop first sets the shared _stop flag and joins the
    /// running transfer. A search filters the journal's lines and publishes them by writing a .part
    /// file and renaming it.
    /// </summary>
    static class VHost
    {
        public const int STEP_MS = 100;             // шаг передачи
        public const int KB_PER_STEP = 64;          // объём за шаг
        public const int VIDEO_KB_PER_SECOND = 32;  // объём секунды видео
        public const int FRAME_KB = 16;             // объём кадра
        public static string ExportPath, Journal;

        static void Main()
        {
            TcpListener listener;
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\BraviZa\VHOST\VHostService"))
            {
                ExportPath = (string)key.GetValue("ExportPath");
                Journal = (string)key.GetValue("SearchJournal") ?? Path.Combine(ExportPath, "journal.txt");
                listener = new TcpListener(IPAddress.Parse((string)key.GetValue("IPAddress")), int.Parse((string)key.GetValue("IPPort")));
            }
            listener.Start();
            Console.WriteLine("VHost stand-in on {0}, export {1}, journal {2}", listener.LocalEndpoint, ExportPath, Journal);
            while (true)
            {
                var connection = new Connection(listener.AcceptTcpClient());
                new Thread(connection.Serve) { IsBackground = true }.Start();
            }
        }
    }

    class Connection
    {
        private readonly TcpClient _client;
        private readonly NetworkStream _stream;
        private Thread _transfer;
        private volatile bool _stop;

        public Connection(TcpClient client)
        {
            _client = client;
            _stream = client.GetStream();
        }

        public void Serve()
        {
            var buffer = new byte[Packet.REQUEST_SIZE];
            try
            {
                while (readAll(buffer))
                {
                    switch (Packet.KindOf(buffer))
                    {
                        case MessageKind.Download:
                            stopTransfer();
                            DownloadQuery query = DownloadQuery.Parse(buffer);
                            Console.WriteLine("Download: " + query);
                            _stop = false;
                            _transfer = new Thread(() => guarded(() => transfer(query))) { IsBackground = true };
                            _transfer.Start();
                            break;
                        case MessageKind.Stop:
                            Console.WriteLine("Stop: " + StopDownloadMessage.Parse(buffer).NumbATM);
                            stopTransfer();
                            send(ResponseCode.RESULT_ERROR_STOPCONFIRM, 0, String.Empty);
                            break;
                        case MessageKind.Search:
                            search(SearchRequest.Parse(buffer));
                            break;
                        default:
                            send(ResponseCode.RESULT_ERROR_SIZE, 0, String.Empty);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Connection: " + ex.Message);
            }
            stopTransfer();
            _client.Close();
        }

        private bool readAll(byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
                if ((n = _stream.Read(buffer, read, buffer.Length - read)) <= 0)
                    return false;
            return true;
        }

        private void send(int code, int camId, string text)
        {
            byte[] bytes = new DataResponse(code, camId, text).ToByteArray();
            lock (_stream)
                _stream.Write(bytes, 0, bytes.Length);
        }

        private void stopTransfer()
        {
            _stop = true;
            if (_transfer != null)
                _transfer.Join();
            _transfer = null;
        }

        private static void guarded(Action action)
        {
            try { action(); }
            catch (Exception ex) { Console.Error.WriteLine("Transfer: " + ex.Message); }
        }

        private static string name(string atm, int camId, DateTime time, int offsetMs)
        {
            return String.Format("{0}_{1}_{2:ddMMyy}_{3:hhmmssfff}", atm, camId, time.Date, time.TimeOfDay.Add(new TimeSpan(0, 0, 0, 0, offsetMs)));
        }

        private void transfer(DownloadQuery q)
        {
            // Камера без номера неизвестна; архив не содержит записей из будущего
            int camId = q.CamId != 0 ? q.CamId : q.CameraNum;
            if (camId <= 0) { send(ResponseCode.RESULT_ERROR_OBJECT_NOTEXIST, 0, q.NumbATM); return; }
            if (q.CameraTime > DateTime.Now) { send(ResponseCode.RESULT_ERROR_SEEK_FAIL, camId, String.Empty); return; }
            bool video = q.Type == DownloadQueryType.Request;
            int totalKb = video ? q.Length * VHost.VIDEO_KB_PER_SECOND : q.FramesCount * VHost.FRAME_KB;

            // Выборка из архива терминала: промежуточные ответы с принятым и полным объёмом (КБ)
            for (int kb = 0; ; kb = Math.Min(totalKb, kb + VHost.KB_PER_STEP))
            {
                if (_stop) return;
                send(ResponseCode.RESULT_ERROR_WAITING, kb, totalKb.ToString(CultureInfo.InvariantCulture));
                if (kb >= totalKb) break;
                Thread.Sleep(VHost.STEP_MS);
            }
            send(ResponseCode.RESULT_SUCCESS, camId, video ? "AVISIZE" + totalKb : String.Empty);

            // Выгрузка: временный файл растёт до полного объёма
            string loading = Path.Combine(VHost.ExportPath, "Loading");
            Directory.CreateDirectory(loading);
            string temp = Path.Combine(loading, name(q.NumbATM, camId, q.CameraTime, 0) + ".tmp");
            using (var file = File.Create(temp))
                for (int kb = 0; kb < totalKb && !_stop; kb += VHost.KB_PER_STEP)
                {
                    file.Write(new byte[Math.Min(VHost.KB_PER_STEP, totalKb - kb) * 1024], 0, Math.Min(VHost.KB_PER_STEP, totalKb - kb) * 1024);
                    file.Flush();
                    Thread.Sleep(VHost.STEP_MS);
                }
            if (_stop) { File.Delete(temp); return; }

            string folder = Path.Combine(VHost.ExportPath, video ? "AVI_REQ" : "OTHER", Environment.MachineName, q.CameraTime.ToString("MM_yyyy"));
            Directory.CreateDirectory(folder);
            if (video)
            {
                // Повторный запрос того же ролика заменяет прежний
                string avi = Path.Combine(folder, name(q.NumbATM.Trim(), camId, q.CameraTime, 0) + ".avi");
                File.Delete(avi);
                File.Move(temp, avi);
            }
            else
            {
                for (int i = 0; i < q.FramesCount; i++)
                    File.WriteAllBytes(Path.Combine(folder, name(q.NumbATM.Trim(), camId, q.CameraTime, q.FramesDistance * i) + ".jpg"), new byte[0]);
                File.Delete(temp);
            }
            Console.WriteLine("Done: " + folder);
        }

        private void search(SearchRequest r)
        {
            Console.WriteLine("Search: {0} [{1:dd.MM.yyyy HH:mm:ss} - {2:dd.MM.yyyy HH:mm:ss}] \"{3}\"", r.NumbATM, r.DateFrom, r.DateTo, r.Text);
            send(ResponseCode.RESULT_ERROR_WAITING, 0, String.Empty);
            var found = new List<string>();
            foreach (string line in File.Exists(VHost.Journal) ? File.ReadAllLines(VHost.Journal) : new string[0])
            {
                string[] f = line.Split(new[] { ';' }, 4);
                DateTime time;
                if (f.Length == 4 && DateTime.TryParseExact(f[0].Trim(), "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out time)
                    && time >= r.DateFrom && time <= r.DateTo
                    && (r.NumbATM.Trim().Length == 0 || String.Equals(f[1].Trim(), r.NumbATM.Trim(), StringComparison.OrdinalIgnoreCase))
                    && f[3].IndexOf(r.Text, StringComparison.OrdinalIgnoreCase) >= 0)
                    found.Add(line);
            }
            send(ResponseCode.RESULT_SUCCESS, 0, found.Count.ToString(CultureInfo.InvariantCulture));
            string result = Path.Combine(VHost.ExportPath, r.SecureCode + "_from_vhost.trx");
            File.WriteAllLines(result + ".part", found);
            File.Delete(result);
            File.Move(result + ".part", result);
        }
    }
}
