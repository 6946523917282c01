/*
 * Holds this machine's settings and is built once, on first use of Instance. The constructor finds
 * or creates the client row in the database whose MAC matches the machine's Ethernet address, then
 * reads paths and flags from the registry and throws if any required value is blank. Getters read
 * the client row, with fallbacks for null columns, or join registry paths with fixed folder names.
 * Setters change the row and call SaveChanges on the shared MonitorSstvContext at once. When the
 * registry IP address and port both parse, each construction writes them over the row's stored
 * destination.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Data.Objects;
using EntityModelCodeGenerator;
using DRAREREX.VideosrvLibrary;
using DRAREREX.Misc;

namespace DRAREREX.videosrv_e
{
    internal class AppSettings
    {
        private const string DEFAULT_DEST_IP = "127.0.0.1";
        private const Int32 DEFAULT_DEST_PORT = 7755;
        private const Int32 DEFAULT_SPEED_LIMIT = 0;
        private const Int32 DEFAULT_IMMEDIATE_OPEN = 1;
        private const Int32 DEFAULT_AVI_EXPORT_CODEC = 0;
        private const Int32 DEFAULT_RECIEVE_TIMEOUT = 180;
        private const Int32 DEFAULT_SHOW_LAST = 3;
        private const Int32 DEFAULT_DURATION_MAX = 120;

        /// <summary>
        /// AxxonPlayerPath returns this with the {0} placeholder unfilled, and the caller fills it.
        /// </summary>
        private const String INTELLECT_VIDEO_PLAYER_PATH = @"\Tools\{0}";
        private const String WINDOWS_VIDEO_PLAYER_PATH = "Program Files\\Windows Media Player\\wmplayer.exe";
        /// <summary>
        /// AxxonPlayerArguments returns this unformatted, and the caller fills {0} with the quoted
        /// source value.
        /// </summary>
        private const String AXXON_PLAYER_ARG_PATTERN = " --source \"{0}\" --topmost \"1\" --single \"1\" --time \"1970-01-01 00:00:00\"";
        private const String JPEG_VIEWER_NAME = "JPEGViewer.exe";
        private const String VHOST_SYSTEM_PATH = "SYSTEM";

        private const String VHOST_LOADING_PATH = "Loading";
        private const String QUERY_WORK_PATH = "Work";

        private const String QUERY_IN_PATH = "In";
        private const String QUERY_OUT_SUCCESS_PATH = "OutSuccess";
        private const String QUERY_OUT_ERROR_PATH = "OutError";
        private const String QUERY_OUT_FAIL_PATH = "OutFail";
        
        /// <summary>
        /// Exposed as SaveLastRecordsCount and not stored per client.
        /// </summary>
        private const Int32 SAVE_TASKS_LAST_DAYS = 100;

        /// <summary>
        /// A fixed ceiling exposed as DurationAbsoluteMax, separate from the per-client DurationMax
        /// kept in the row.
        /// </summary>
        private const Int32 DURATION_ABSOLUTE_MAX = 9999;

        private const String PRODUCT_REG_KEY = @"SOFTWARE\BraviZa\VHOST\VHostService";

        /// <summary>
        /// Set lazily by Instance. If the constructor throws, it stays null, so the next access
        /// tries construction again.
        /// </summary>
        private static AppSettings _instance;

        /// <summary>
        /// The tracked client row. Every setter changes it and saves through the shared context, so
        /// edits to it persist through that context.
        /// </summary>
        private readonly DlClients _thisClient;
        private readonly String _vhostPath;
        private readonly String _downloadPath;
        private readonly String _intellectPath;
        /// <summary>
        /// Raw registry text. QueryEnable treats any value except "0" as enabled.
        /// </summary>
        private readonly String _queryEnable;
        private readonly String _queryPath;
        private readonly Int32 _currCodePage;
        private readonly String _installType;

        #region [ --Properties-- ]

        public Guid ClientId 
        { 
            get {return _thisClient.ClientID;}
        }

        public IPEndPoint DestinationIpPoint
        {
            get
            {
                return (
                    _thisClient.DestIP != null && _thisClient.DestPort != null
                    ) ? new IPEndPoint(IPAddress.Parse(_thisClient.DestIP.Trim()), _thisClient.DestPort.Value) : null;
            }
        }
        public IPAddress DestinationAddress
        {
            set
            {
                _thisClient.DestIP = value.ToString();
                DbConnector.Instance.MonitorSstvContext.SaveChanges();
                // Reloads the row from the database with store values winning, so the entity
                // matches what was saved, including values the store itself set.
                DbConnector.Instance.MonitorSstvContext.Refresh(RefreshMode.StoreWins, _thisClient);
            }
        }

        public Int32 DestinationPort
        {
            set
            {
                _thisClient.DestPort = value;
                DbConnector.Instance.MonitorSstvContext.SaveChanges();
                DbConnector.Instance.MonitorSstvContext.Refresh(RefreshMode.StoreWins, _thisClient);
            }
        }


        public Int32 DefaultSpeedLimit
        {    
            get {return _thisClient.DefaultSpeedLimit != null ? _thisClient.DefaultSpeedLimit.Value : DEFAULT_SPEED_LIMIT;} 
            set
            {
                if (_thisClient != null)
                {
                    _thisClient.DefaultSpeedLimit = value;
                }
                // The null check guards only the assignment. SaveChanges runs in every case and
                // also saves any other pending changes in the shared context.
                DbConnector.Instance.MonitorSstvContext.SaveChanges();
            }
        }

        public Int32 DefaultAviExportCodec
        {
            get { return _thisClient.DefaultAviExportCodec != null ? _thisClient.DefaultAviExportCodec.Value : DEFAULT_AVI_EXPORT_CODEC; }
            set
            {
                if (_thisClient != null)
                {
                    _thisClient.DefaultAviExportCodec = value;
                }
                DbConnector.Instance.MonitorSstvContext.SaveChanges();
            }
        }


        public Boolean DefaultImmediateOpen
        {
            // When the column is null, the lifted comparison is false, so null reads as true. Zero
            // or a negative value reads as false, and any positive value as true.
            get {return !(_thisClient.DefaultImmediateOpen <= 0);}
            set
            {
                _thisClient.DefaultImmediateOpen = value ? 1 : 0;
                DbConnector.Instance.MonitorSstvContext.SaveChanges();
            }
        }

        public Int32 ReceiveTimeout
        {
            // Null maps to 0 here, not to DEFAULT_RECIEVE_TIMEOUT (180), which is used only when a
            // new row is created.
            get { return _thisClient.ReceiveTimeout != null ? _thisClient.ReceiveTimeout.Value : 0; }
            set
            {
                _thisClient.ReceiveTimeout = value;
                DbConnector.Instance.MonitorSstvContext.SaveChanges();
            }
        }

        public Int32 ShowLastRecordsCount
        {
            // Null maps to 0 here, not to DEFAULT_SHOW_LAST, which applies only to new rows.
            get { return _thisClient.ShowLast != null ? _thisClient.ShowLast.Value : 0; }
            set
            {
                _thisClient.ShowLast = value;
                DbConnector.Instance.MonitorSstvContext.SaveChanges();
            }
        }
        public Int32 SaveLastRecordsCount
        {
            get { return SAVE_TASKS_LAST_DAYS; }
        }

        public String VHostLoadingPath
        {
            // Uses the untrimmed download path. Path.Combine adds a separator only when the path
            // lacks one, so a trailing slash is not doubled.
            get { return Path.Combine(_downloadPath, VHOST_LOADING_PATH); }
        }

        public String DownloadPath
        {
            // Trailing slashes and backslashes are removed, so "D:\Export\" becomes "D:\Export".
            get { return _downloadPath.TrimEnd('/', '\\'); }
        }

        public String AxxonPlayerPath
        {
            // Plain concatenation with no trimming, and the result still contains the {0}
            // placeholder.
            get { return _intellectPath + INTELLECT_VIDEO_PLAYER_PATH; }
        }

        public String AxxonPlayerArguments
        {
            get { return AXXON_PLAYER_ARG_PATTERN; }
        }

        public string WindowsMediaPlayerPath
        {
            get
            {
                // Lookup order is the registry value, then the database column, then the player
                // under the system drive. The first non-empty one wins.
                var result = DRAREREXRegInfo.GetValueUsingFullPath(PRODUCT_REG_KEY, "AviPlayerPath", String.Empty) ?? String.Empty;
                if (result.Length > 0)
                    return result;

                var dbCmd = DbConnector.Instance.IntellectDbConnection.CreateCommand();
                // ExecuteScalar yields the first column of the first row, or null when there are
                // no rows. A DBNull value fails the string cast, and the empty catch swallows
                // that, so both cases fall through to the system-drive default.
                dbCmd.CommandText = "SELECT pathDB from OBJ_VIDEOSRV_S";
                try
                {
                    var dbResult = (String)dbCmd.ExecuteScalar();
                    if (!String.IsNullOrEmpty(dbResult))
                        return dbResult;
                }
                catch
                {
                }
                finally
                {
                    // The command is disposed on every path, including after an error.
                    dbCmd.Dispose();
                }

                var systemDrive = Environment.GetEnvironmentVariable("SystemDrive");
                // Empty string when SystemDrive is not set. It holds "C:" alone, so the separator is added.
                if (systemDrive == null)
                    return String.Empty;
                return systemDrive + @"\" + WINDOWS_VIDEO_PLAYER_PATH;
            }
        }

        public String JpegViewerPath
        {
            // Joins three parts. A log folder of C:\VHost gives C:\VHost\SYSTEM\JPEGViewer.exe.
            get { return Path.Combine(_vhostPath, VHOST_SYSTEM_PATH, JPEG_VIEWER_NAME); }
        }
        public Int32 DurationMax
        {
            // Read directly with no null fallback. DEFAULT_DURATION_MAX applies only when the row
            // is created.
            get { return _thisClient.DurationMax; }
            set
            {
                _thisClient.DurationMax = value;
                DbConnector.Instance.MonitorSstvContext.SaveChanges();
            }
        }
        public Int32 DurationAbsoluteMax
        {
            get { return DURATION_ABSOLUTE_MAX; }
        }

        public String SecureCode
        {
            // Hashes with MD5 the ASCII bytes of the MAC, a fixed string and the machine name, and
            // keeps the first five characters of the uppercase hex digest. Non-ASCII characters
            // become '?' before hashing, so two names that differ only in such characters give the
            // same code.
            get { return calculateMd5Hash(
                _thisClient.ClientMAC + "<MASTER_SECURE_PASSWORD>" + Environment.MachineName
            ).Substring(0, 5); }
        }
        public Boolean QueryEnable
        {
            // Any value other than exactly "0", such as "1" or "yes", enables the query. The
            // constructor ensures the value is not empty.
            get { return _queryEnable != "0"; }
        }

        public String QueryPathIn
        {
            // Each query path trims trailing separators from the root before joining, so "D:\Q\"
            // and "D:\Q" both give "D:\Q\In".
            get { return Path.Combine(_queryPath.TrimEnd('/', '\\'), QUERY_IN_PATH); }
        }
        public String QueryPathInWork
        {
            // Work is a subfolder of In, not of the query root.
            get { return Path.Combine(_queryPath.TrimEnd('/', '\\'), QUERY_IN_PATH, QUERY_WORK_PATH); }
        }
        public String QueryPathOutSuccess
        {
            get { return Path.Combine(_queryPath.TrimEnd('/', '\\'), QUERY_OUT_SUCCESS_PATH); }
        }
        public String QueryPathOutError
        {
            get { return Path.Combine(_queryPath.TrimEnd('/', '\\'), QUERY_OUT_ERROR_PATH); }
        }
        public String QueryPathOutFail
        {
            get { return Path.Combine(_queryPath.TrimEnd('/', '\\'), QUERY_OUT_FAIL_PATH); }
        }
        public Int32 CurrCodePage
        {
            get { return _currCodePage; }
        }
        public Boolean InstallTypeIsCSK
        {
            // A culture-aware but case-sensitive whole-string match, so "csk" or "CSK " gives
            // false.
            get { return (_installType.CompareTo("CSK") == 0 || _installType.CompareTo("ARMCSK") == 0); }
        }
        #endregion [ --Properties-- ]


        #region [ --Methods-- ]

        public static AppSettings Instance
        {
            // Creates the instance on first access. The constructor's database and registry work,
            // and any exception it throws, happen inside this getter.
            get { return _instance ?? (_instance = new AppSettings()); }
        }

        private AppSettings()
        {
            // The Ethernet MAC is the key that links this machine to its client row.
            var thisMac = HardwareInformation.GetMacAddress(NetworkInterfaceType.Ethernet);

            // If several rows share the MAC, the first one returned is used. The query sets no
            // order.
            var existClients = DbConnector.Instance.MonitorSstvContext.DlClients.Where(r => r.ClientMAC == thisMac);
            if (existClients.Any())
            {
                _thisClient = existClients.First();
            }
            else
            {
                // A new row gets a fresh ID and all defaults and is saved at once, so it exists
                // before the destination setters below save it again.
                _thisClient = new DlClients
                {
                    ClientID = Guid.NewGuid(),
                    ClientMAC = thisMac,
                    DestIP = DEFAULT_DEST_IP,
                    DestPort = DEFAULT_DEST_PORT,
                    DefaultSpeedLimit = DEFAULT_SPEED_LIMIT,
                    DefaultImmediateOpen = DEFAULT_IMMEDIATE_OPEN,
                    DefaultAviExportCodec = DEFAULT_AVI_EXPORT_CODEC,
                    ReceiveTimeout = DEFAULT_RECIEVE_TIMEOUT,
                    ShowLast = DEFAULT_SHOW_LAST,
                    DurationMax = DEFAULT_DURATION_MAX,
                    Description = String.Format("Created at {0}", DateTime.Now)
                };
                DbConnector.Instance.MonitorSstvContext.DlClients.AddObject(_thisClient);
                DbConnector.Instance.MonitorSstvContext.SaveChanges();
            }

            // A missing value gives the default or null. The ?? turns both into an empty string,
            // so the check below has only one case to test.
            _vhostPath = DRAREREXRegInfo.GetValueUsingFullPath(PRODUCT_REG_KEY, "FolderLog", String.Empty) ?? String.Empty;
            _downloadPath = DRAREREXRegInfo.GetValueUsingFullPath(PRODUCT_REG_KEY, "ExportPath", String.Empty) ?? String.Empty;
            _intellectPath = DRAREREXRegInfo.GetValueUsingFullPath(
                @"SOFTWARE\DRAREREX\Intellect", "InstallPath", String.Empty) ?? String.Empty;
            _queryEnable = DRAREREXRegInfo.GetValueUsingFullPath(PRODUCT_REG_KEY, "FileQueryEnable", String.Empty) ?? String.Empty;
            _queryPath = DRAREREXRegInfo.GetValueUsingFullPath(PRODUCT_REG_KEY, "FileQueryPath", String.Empty) ?? String.Empty;
            _installType = DRAREREXRegInfo.GetValueUsingFullPath(PRODUCT_REG_KEY, "InstallType", String.Empty) ?? String.Empty;
            var ipAddress = DRAREREXRegInfo.GetValueUsingFullPath(PRODUCT_REG_KEY, "IPAddress", String.Empty) ?? String.Empty;
            var ipPort = DRAREREXRegInfo.GetValueUsingFullPath(PRODUCT_REG_KEY, "IPPort", String.Empty) ?? String.Empty;

            var currCodePage = DRAREREXRegInfo.GetValueUsingFullPath(PRODUCT_REG_KEY, "CodePage", String.Empty) ?? String.Empty;

            // All eight values must be non-empty. The code page is not checked here and may be
            // blank.
            if (String.IsNullOrEmpty(_vhostPath) || String.IsNullOrEmpty(_downloadPath) || String.IsNullOrEmpty(_intellectPath) ||
                String.IsNullOrEmpty(_queryEnable) || String.IsNullOrEmpty(_queryPath) || String.IsNullOrEmpty(_installType) ||
                String.IsNullOrEmpty(ipAddress) || String.IsNullOrEmpty(ipPort))
            {

                throw new Exception("It seems you don't have Base software and Monitoring products installed properly.");
            }

            IPAddress tempAddress;
            // The destination is written only when both the address and the port parse. Each
            // setter saves and refreshes the row, so a valid registry pair replaces the stored
            // destination on every construction, and an invalid pair leaves it unchanged.
            if (IPAddress.TryParse(ipAddress, out tempAddress))
            {
                int tempPort;
                if (int.TryParse(ipPort, out tempPort))
                {
                    DestinationAddress = tempAddress;
                    DestinationPort = tempPort;
                }
            }

            // A blank code page returns early with 0. Unparseable text also ends as 0 through the
            // check below.
            if (String.IsNullOrEmpty(currCodePage))
            {
                _currCodePage = 0;
                return;
            }
            if (!int.TryParse(currCodePage, out _currCodePage))
            {
                _currCodePage = 0;
            }
        }

        /// <summary>
        /// Returns the digest as 32 uppercase hex characters, two per byte through the X2 format.
        /// </summary>
        private string calculateMd5Hash(string input)
        {
            MD5 md5 = MD5.Create();
            byte[] inputBytes = Encoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            var sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
        }
        #endregion [ --Methods-- ]

    }
}
