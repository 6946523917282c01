/*
 * Checks rules of videosrv_e's helper classes that its other jobs rely on, calling them in this
 * process on the shared run: settings read from the database row and the registry, report logging,
 * reversing a format string, camera lists, task file names and the validation of scan requests.
 * Atm inserts an object row only if one with that ac_id is missing, so the same row serves
 * repeated cases against the shared databases. Direct database work goes through the per-thread
 * context that videosrv_e itself uses.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using DRAREREX.videosrv_e;
using EntityModelCodeGenerator;
using Xunit;

namespace DRAREREX.Tests
{
    /// <summary>The rules that videosrv_e's later jobs rest on, through its classes in this process (the shared run).</summary>
    [Collection("videosrv_e in this process")]
    public class VideosrvRulesTests
    {
        private readonly string Root;

        public VideosrvRulesTests(VideosrvRun run)
        {
            Root = run.Run.Root;
        }

        /// <summary>
        /// Looks the object up by ac_id and adds it only when absent, so theory cases and reruns
        /// reuse the row; ElementAtOrDefault leaves missing camera ids null.
        /// </summary>
        private static atm_list Atm(int acId, string id, int camCnt, params int?[] camIds)
        {
            var context = VideosrvRun.Context;
            var atm = context.atm_list.FirstOrDefault(a => a.ac_id == acId);
            if (atm == null)
            {
                atm = new atm_list { ac_id = acId, Terminal_id = id, Name = "Object " + id, CamCnt = camCnt, camid11 = camIds.ElementAtOrDefault(0), camid12 = camIds.ElementAtOrDefault(1), camid13 = camIds.ElementAtOrDefault(2) };
                context.atm_list.AddObject(atm);
                context.SaveChanges();
            }
            return atm;
        }

        [Fact]
        public void AppSettingsReadsThisMachinesRowAndTheRegistry()
        {
            var id = (Guid)VideosrvRun.Get("AppSettings", "ClientId");
            var row = VideosrvRun.Context.DlClients.Single(c => c.ClientID == id);
            // The row for this machine carries its Ethernet MAC address.
            Assert.Equal(HardwareInformation.GetMacAddress(System.Net.NetworkInformation.NetworkInterfaceType.Ethernet), row.ClientMAC);
            // the registry's address and port replace the row's on start
            var port = int.Parse((string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\BraviZa\VHOST\VHostService", "IPPort", null));
            Assert.Equal(new IPEndPoint(IPAddress.Loopback, port), VideosrvRun.Get("AppSettings", "DestinationIpPoint"));
            // The row's stored port was overwritten with the registry's port.
            Assert.Equal(port, row.DestPort);
            Assert.Equal(120, VideosrvRun.Get("AppSettings", "DurationMax"));
            Assert.Equal(Path.Combine(Root, "export", "Loading"), VideosrvRun.Get("AppSettings", "VHostLoadingPath"));
            Assert.Equal(Path.Combine(Root, "query", "In", "Work"), VideosrvRun.Get("AppSettings", "QueryPathInWork"));
            Assert.Equal(true, VideosrvRun.Get("AppSettings", "QueryEnable"));
            Assert.Equal(false, VideosrvRun.Get("AppSettings", "InstallTypeIsCSK"));
            Assert.Equal(1251, VideosrvRun.Get("AppSettings", "CurrCodePage"));
            // no player in the registry nor in OBJ_VIDEOSRV_S: the one under the system drive's root
            Environment.SetEnvironmentVariable("SystemDrive", "C:");
            Assert.Equal(@"C:\Program Files\Windows Media Player\wmplayer.exe", VideosrvRun.Get("AppSettings", "WindowsMediaPlayerPath"));
            Environment.SetEnvironmentVariable("SystemDrive", null);
        }

        [Fact]
        public void AReportRecordTheDatabaseRefusesDoesNotFailLaterSaves()
        {
            // a constraint of the database: one report record for this object
            VideosrvRun.Context.ExecuteStoreCommand("CREATE UNIQUE INDEX IX_once ON operator_actions_info(ObjID) WHERE ObjID = 'ONCE'");
            Stuff.LogForReport(1, "ONCE", DateTime.Now, DateTime.Now, "");
            Stuff.LogForReport(1, "ONCE", DateTime.Now, DateTime.Now, "");
            // Atm saves through the same per-thread context, so this holds only if the refused
            // record does not break that later save.
            Assert.Equal("SAVED1", Atm(9104, "SAVED1", 1, 11).Terminal_id);
        }

        [Fact]
        public void ReverseStringFormatFindsThePlaceholdersValues()
        {
            // By default the earlier placeholder takes the longest match: "A [1]" and "2"; with
            // false it takes the shortest: "A" and "1] [2".
            Assert.Equal(new[] { "A [1]", "2" }, Stuff.ReverseStringFormat("{0} [{1}]", "A [1] [2]"));
            Assert.Equal(new[] { "A", "1] [2" }, Stuff.ReverseStringFormat("{0} [{1}]", "A [1] [2]", false));
            Assert.Equal(new[] { "5120" }, Stuff.ReverseStringFormat("AVISIZE{0}", "AVISIZE5120"));
            // An empty result means no match: literal text that differs, a missing separator, or
            // empty input.
            Assert.Empty(Stuff.ReverseStringFormat("AVISIZE{0}", "DONE"));
            Assert.Empty(Stuff.ReverseStringFormat("{0}.{1}", "a-b"));
            Assert.Empty(Stuff.ReverseStringFormat("{0}", ""));
        }

        [Fact]
        public void CameraListComesFromCamInfoOrElseFromTheObjectsCameraIds()
        {
            Atm(9101, "CAMS1", 3, 101, null, 103);
            // Without cam_info rows the list is built from CamCnt and the camid columns, as number
            // and id, with "?" for a null id.
            Assert.Equal(new[] { "1 [101]", "2 [?]", "3 [103]" }, Stuff.GetObjectCameraList("CAMS1"));

            Atm(9102, "CAMS2", 2);
            var context = VideosrvRun.Context;
            if (!context.cam_info.Any(c => c.Terminal_id == "CAMS2"))
            {
                // Hall's CamID is 0 but it has a CamIDstr, which is what the list shows; Door has
                // only CamID.
                context.cam_info.AddObject(new cam_info { Terminal_id = "CAMS2", CamNumber = 2, CamID = 0, CamIDstr = "X5", CamName = "Hall" });
                context.cam_info.AddObject(new cam_info { Terminal_id = "CAMS2", CamNumber = 1, CamID = 7, CamName = "Door" });
                context.SaveChanges();
            }
            // cam_info rows give name and id and come in camera-number order: Door, number 1,
            // before Hall, number 2.
            Assert.Equal(new[] { "Door [7]", "Hall [X5]" }, Stuff.GetObjectCameraList("CAMS2"));
            Assert.Empty(Stuff.GetObjectCameraList("NOSUCH"));
        }

        [Fact]
        public void TaskFileNamesFollowTheTasksObjectCameraAndTime()
        {
            // The trailing space in AtmID is kept in the temporary names and trimmed from the
            // frame names.
            var task = new DlTasks { AtmID = "ATM7 ", CameraID = 5, Type = (int)TaskType.Frames, CameraTime = new DateTime(2024, 2, 1, 14, 5, 6, 789), FramesCount = 3, FramesDistance = 200 };
            string loading = Path.Combine(Root, "export", "Loading");
            // The name is object_camera_ddMMyy_HHmmssfff with a backslash separator, the
            // milliseconds included.
            Assert.Equal(loading + @"\ATM7 _5_010224_140506789.tmp", DownloadTaskHelper.GetFilename(task, DownloadTempFileType.Loading));
            Assert.Equal(loading + @"\ATM7 _5_010224_140506789.jpeg", DownloadTaskHelper.GetFilename(task, DownloadTempFileType.Unpacking));
            Assert.Equal(loading + @"\ATM7 .wait", DownloadTaskHelper.GetFilename(task, DownloadTempFileType.Wait));
            // Each frame adds FramesDistance of 200 ms: 140506789, 140506989, 140507189.
            Assert.Equal(new[] { "ATM7_5_010224_140506789.jpg", "ATM7_5_010224_140506989.jpg", "ATM7_5_010224_140507189.jpg" }, DownloadTaskHelper.GetFramesFilenames(task));
            task.Type = (int)TaskType.Video;
            Assert.EndsWith(".avi", DownloadTaskHelper.GetFilename(task, DownloadTempFileType.Unpacking));
            // A video task gets an .avi name and no frame names.
            Assert.Empty(DownloadTaskHelper.GetFramesFilenames(task));
        }

        /// <summary>
        /// A request that passes every check; each theory case changes or adds elements to it.
        /// </summary>
        private const string Valid = "<ID>SCAN1</ID><Titles>0</Titles><Length>30</Length><Cam>1</Cam><DownloadSpeed>0</DownloadSpeed>" +
                                     "<DateTimeBegin>01-02-2024 10:00:00</DateTimeBegin><DateTimeExecute>0</DateTimeExecute>";

        [Theory]
        [InlineData("", 0, "In/Work", "*** ID=SCAN1 Titles=0 Length=30")]
        [InlineData("<ID>SCAN123456</ID>", 1, "OutError", "The length of parameter \"ID\" is incorrect (10)")]
        [InlineData("<ID>NOSUCH</ID>", 1, "OutError", "The object with \"ID\"=NOSUCH does not exist")]
        [InlineData("<Length>10000</Length>", 1, "OutError", "The parameter \"Length\" is incorrect (10000)")]
        [InlineData("<Cam>x</Cam>", 1, "OutError", "Can't parse xml-file")]
        [InlineData("<DateTimeBegin>2024-02-01 10:00:00</DateTimeBegin>", 1, "OutError", "The parameter \"DateTimeBegin\" is incorrect")]
        [InlineData("<Titles>cash</Titles>", 1, "OutError", "The parameter \"OnlyWithTitles\" doesn't exist")]
        [InlineData("<Titles>cash</Titles><OnlyWithTitles>1</OnlyWithTitles><DateTimeEnd>01-01-2024 10:00:00</DateTimeEnd>", 1, "OutError", "The parameter \"DateTimeBegin\" > \"DateTimeEnd\"")]
        public void ScanWorkerTakesARequestToWorkOrToOutError(string changed, int result, string folder, string logged)
        {
            // The object SCAN1 must exist for a request to pass the ID check.
            Atm(9103, "SCAN1", 1, 11);
            // the changed elements replace those of a valid request
            var xml = System.Xml.Linq.XElement.Parse("<Settings>" + Valid + "</Settings>");
            foreach (var e in System.Xml.Linq.XElement.Parse("<x>" + changed + "</x>").Elements())
                if (xml.Element(e.Name) != null) xml.Element(e.Name).ReplaceWith(e); else xml.Add(e);
            string name = "request-" + Guid.NewGuid().ToString("N") + ".xml";
            // The request is written to query/In, where ScanWorker looks for it.
            xml.Save(Path.Combine(Root, "query", "In", name));

            var worker = new ScanWorker();
            object done = null;
            using (var finished = new ManualResetEventSlim())
            {
                // An exception lands in done instead of the result, so the equality check below
                // fails on it.
                worker.RunWorkerCompleted += (s, e) => { done = e.Error ?? e.Result; finished.Set(); };
                worker.RunWorkerAsync();
                Assert.True(finished.Wait(60000));
            }
            Assert.Equal(result, done);
            // A valid request moves to In/Work, one that fails a check to OutError, under the same
            // name.
            Assert.True(File.Exists(Path.Combine(Root, "query", folder, name)), folder);
            // The log sits in query/In and is named after the current month's number.
            string log = File.ReadAllText(Path.Combine(Root, "query", "In", "query_" + DateTime.Now.Month + ".log"));
            Assert.Contains(name + " " + logged, log);
            if (result == 0)
                Assert.Equal(new DateTime(2024, 2, 1, 10, 0, 0), worker._xmlSettings.dtBegin);
        }
    }
}
