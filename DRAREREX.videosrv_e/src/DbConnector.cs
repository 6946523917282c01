/*
 * Holds process-wide access to two databases: one OLE DB connection to the base software database,
 * and Entity Framework contexts for the MonitorSSTV database, one per managed thread. The
 * constructor reads both connection strings, choosing the MonitorSSTV source by install type, but
 * opens nothing. createDbConnector builds instances and keeps the first whose ConnectionIsOk test
 * succeeds; that test opens the base connection and runs a query through the calling thread's
 * context. Instance, ResetDbConnector and per-thread context creation share one type-wide lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.EntityClient;
using System.Data.OleDb;
using System.Runtime.InteropServices;
using EntityModelCodeGenerator;
using DRAREREX.Misc;
using log4net;
using System.Linq;
using System.Threading;

namespace DRAREREX.videosrv_e
{
    class DbConnector
    {
        //Задержка между попытками соединиться с БД при остутсвии подключения
        private const int RECONNECT_TO_DB_SPIN_WAIT = 10000;

        #region Fields
        
        private static readonly ILog _log = LogManager.GetLogger(typeof(DbConnector));
        private static DbConnector _instance;

        //Строки соединения с БД
        private readonly string _intellectDbConnStr;
        private readonly string _monitorSstvDbConnStr; 

        
        /// <summary>
        /// One connection shared by every caller; it is created closed and opened on first use of
        /// IntellectDbConnection.
        /// </summary>
        private readonly OleDbConnection _intellectDbConnection;
        /// <summary>
        /// Keyed by ManagedThreadId so each thread gets its own context; entries are only added.
        /// </summary>
        private readonly ConcurrentDictionary<int, MonitorSSTVEntities> _monitorSstvContexts;
        /// <summary>
        /// Plain Dictionary, written only from createMonitorSstvContext, which runs under the
        /// type-wide lock.
        /// </summary>
        private readonly Dictionary<MonitorSSTVEntities, OleDbConnection> _monitorSstvDbConnections;

        /// <summary>
        /// Native routine that replaces the string passed by reference with its decrypted form;
        /// used on the registry value only.
        /// </summary>
        [DllImport("CRYPTPWD.DLL")]
        private static extern int decrypts([MarshalAs(UnmanagedType.BStr)] ref string src);

        #endregion

        #region Properties

        /// <summary>
        /// Синглтон
        /// </summary>
        public static DbConnector Instance
        {
            // The first access blocks until both databases answer, because createDbConnector
            // retries with no limit. The lazy creation is locked, so all threads get one instance.
            get { lock (typeof(DbConnector)) return _instance ?? (_instance = createDbConnector()); }
        }

        private DbConnector()
        {
            _log.Debug("Creating dbconnector");
            var installType = DRAREREXRegInfo.GetValueUsingFullPath("SOFTWARE\\BraviZa\\VHOST\\VHostService", "InstallType", string.Empty);
            // Install types CSK and ARMCSK take the MonitorSSTV string from the shared
            // connection-string store; any other value, including the empty default, reads and
            // decrypts the registry value.
            if (installType.CompareTo("CSK") == 0 || installType.CompareTo("ARMCSK") == 0)
            {
                _monitorSstvDbConnStr = DRAREREX.IIDK.DrarerexConnectionString.Get("monitorsstv");
                if (string.IsNullOrEmpty(_monitorSstvDbConnStr))
                {
                    // Constructor exceptions are not caught by createDbConnector, so a missing
                    // string ends the retry loop instead of waiting.
                    throw new Exception("Can't read monitorsstv from registry");
                }
            }
            else
            {
                _monitorSstvDbConnStr = DRAREREXRegInfo.GetValueUsingFullPath("SOFTWARE\\BraviZa\\MonitorSSTV", "MONCONNECT", string.Empty);
                if (string.IsNullOrEmpty(_monitorSstvDbConnStr))
                {
                    throw new Exception("Can't read MonitorConnStr from registry");
                }
                try
                {
                    decrypts(ref _monitorSstvDbConnStr);
                }
                catch (Exception ex)
                {
                    _log.Fatal("Can't decrypt MonitorSSTV connection string", ex);
                    throw;
                }
            }
            
            _intellectDbConnStr =  IIDK.DrarerexConnectionString.Get("data");

            // Without its own string, the base software connection is built from the MonitorSSTV
            // string, so both use the same database.
            if (string.IsNullOrEmpty(_intellectDbConnStr))
            {
                //Если не получилось определить строку соединения с упр. программой, то берем её из строки с БД МС
                var conStringBuilder = new OleDbConnectionStringBuilder(_monitorSstvDbConnStr);
                _intellectDbConnection = new OleDbConnection(conStringBuilder.ConnectionString);
            }
            else
            {
                var conStringBuilder = new OleDbConnectionStringBuilder(_intellectDbConnStr);
                _intellectDbConnection = new OleDbConnection(conStringBuilder.ConnectionString);
            }
            _monitorSstvContexts = new ConcurrentDictionary<int, MonitorSSTVEntities>();
            _monitorSstvDbConnections = new Dictionary<MonitorSSTVEntities, OleDbConnection>();
        }

        private MonitorSSTVEntities createMonitorSstvContext()
        {
            var monOledbConn = new OleDbConnection(_monitorSstvDbConnStr);
            var connStringBldr = new EntityConnectionStringBuilder();
            connStringBldr.Provider = "System.Data.SqlClient";
            // The Entity connection uses the SqlClient provider, so the stored OLE DB string is
            // converted first; metadata is loaded from the embedded resources of the loaded
            // assemblies.
            connStringBldr.ProviderConnectionString = DRAREREXConnectionStringUtils.Oledb2Sql(_monitorSstvDbConnStr);
            connStringBldr.Metadata = "res://*/";
            var conn = new EntityConnection(connStringBldr.ToString());
            var context = new MonitorSSTVEntities(conn);
            _monitorSstvDbConnections.Add(context, monOledbConn);
            return context;
        }

        public MonitorSSTVEntities MonitorSstvContext
        {
            get
            {
                // A thread's first access creates its context; later accesses on that thread
                // return the same one.
                var tId = Thread.CurrentThread.ManagedThreadId;
                if(!_monitorSstvContexts.ContainsKey(tId))
                {
                    // This is double-checked creation under a type-wide lock. The first
                    // ContainsKey check and the read on the return line are outside the lock, on a
                    // ConcurrentDictionary.
                    lock (typeof(DbConnector)) 
                    {
                        if (!_monitorSstvContexts.ContainsKey(tId))
                        {
                            _monitorSstvContexts.TryAdd(tId, createMonitorSstvContext());
                        }
                    }
                }
                return _monitorSstvContexts[tId];
            }
        }

        /// <summary>
        /// OleDb для Базового ПО
        /// </summary>
        public OleDbConnection IntellectDbConnection
        {
            get
            {
                try
                {
                    // Any state other than Open triggers Open; a failure is logged and rethrown to
                    // the caller.
                    if (_intellectDbConnection.State != ConnectionState.Open)
                    {
                        _intellectDbConnection.Open();
                    }
                    return _intellectDbConnection;
                }
                catch(Exception e)
                {
                    _log.Fatal("Can't connect to Base software DB: ", e);
                    throw;
                }
            }
        }
        #endregion

        /// <summary>
        /// Пересоздание глобального DbConnector (вызывать если требуется переподключение к БД)
        /// </summary>
        public static void ResetDbConnector()
        {
            // The old instance's base software connection is closed; its contexts hold no open
            // connection. The call blocks until a new connection test succeeds.
            lock (typeof(DbConnector))
            {
                if (_instance != null)
                    _instance._intellectDbConnection.Dispose();
                _instance = null;
                _instance = createDbConnector();
            }
        }

        private static DbConnector createDbConnector()
        {
            // Retries with no limit: each pass builds a fresh DbConnector, and a failed test
            // discards it and waits 10000 ms before the next pass.
            while (true)
            {
                DbConnector connector = new DbConnector();
                if (!connector.ConnectionIsOk())
                {
                    connector = null;
                }
                else
                {
                    Program.DisplayDbConnectionIsOk();
                    return connector;
                }
                System.Threading.Thread.Sleep(RECONNECT_TO_DB_SPIN_WAIT);
            }
        }

        /// <summary>
        /// Проверка соединения с базой
        /// </summary>
        public bool ConnectionIsOk()
        {
            try
            {
                // Count runs a query, which also creates this thread's context; any failure lands
                // in the catch and yields false.
                var initCnt = MonitorSstvContext.DlClients.Count();
                // The result depends only on the base software connection; the MonitorSSTV check
                // passes by not throwing.
                var resultConn = (IntellectDbConnection.State == ConnectionState.Open);
                _log.InfoFormat("Connection test: DlClients count={0}, Base software DB connected: {1}",
                    initCnt, resultConn);

                return resultConn;
            }
            catch(Exception e)
            {
                _log.Error("Can't pass connection test", e);
                return false;
            }
        }
    }
}
