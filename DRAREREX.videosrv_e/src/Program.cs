/*
 * Starts the video server as a hidden, minimized main form with a message loop that runs until
 * Application.Exit. Main configures logging and checks that the localized resource assembly exists
 * under the configured localization path. It then takes a named mutex so that a second copy exits.
 * Only after both checks pass does it build the localizer and the form. handleError, hooked to
 * Application.ThreadException, keeps the program running on database failures and ends it on any
 * other exception. DisplayDbConnectionIsOk lets other code mark the connection as restored.
 */
using System;
using System.Windows.Forms;
using DRAREREX.LocalizationForm;
using System.Threading;
using log4net;
using System.IO;

namespace DRAREREX.videosrv_e
{
    static class Program
    {
        #region Attributes

        /// <summary>
        /// Named mutex, created unowned, seen by every process that opens the same name; the
        /// process that holds it is the running instance.
        /// </summary>
        private static readonly Mutex _singleInstance = new Mutex(false, @"{B15FF5CE-B5CC-49FD-884F-0516D83C8CFE}");
        private static readonly ILog _log = LogManager.GetLogger(typeof (Program));
        private const string RESOURCE_FILE_SUFFIX = ".resources.dll";

        public static UILocalizer LocHelper;

        private static FrmMain _mainForm;

        #endregion

        #region Basic Method

        /// <summary>
        /// Точка входа в программу
        /// </summary>
        [STAThread]
        static void Main()
        {
            log4net.Config.XmlConfigurator.Configure();
            System.Diagnostics.FileVersionInfo ver = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
            _log.Info(String.Format("Program started [version {0}], filename: {1}", ver.FileVersion, ver.FileName));

            AppSetting.IntellectSetting intellSetting = AppSetting.IntellectSetting.Get();

            string resourceDllPath = Path.Combine(intellSetting.CurrentLocalizationPath,
                                                  System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + RESOURCE_FILE_SUFFIX);
            // The resource check runs before the mutex is taken, so a missing file makes the
            // process exit without ever owning the mutex.
            if (!File.Exists(resourceDllPath))
            {
                _log.Fatal(String.Format("Resource file not found: {0}.\nApplication will be closed.",resourceDllPath));
                VideosrvLibrary.MsgDlgForm.Instance.ShowError(String.Format("Resource file not found: {0}.\nApplication will be closed.", resourceDllPath));
                return;
            }

            // A zero timeout tests and takes the mutex without blocking; false means another
            // process already owns it.
            if (!_singleInstance.WaitOne(0, false))
            {
                _log.Fatal("There is an instance of this app, exit.");
                return;
            }

            Thread.CurrentThread.Name = "main";

            LocHelper = UILocalizer.Get();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Subscribed before the form is created, so exceptions thrown on the UI thread while
            // the form runs reach handleError.
            Application.ThreadException += handleError;

            // The form is shown while invisible and minimized. Application.Run gets no form, so
            // closing this window does not end the loop; only Application.Exit does.
            _mainForm = new FrmMain();
            _mainForm.Visible = false;
            _mainForm.WindowState = FormWindowState.Minimized;
            _mainForm.Show();

            Application.Run();
            _singleInstance.ReleaseMutex();
        }

        private static void handleError(object sender, ThreadExceptionEventArgs e)
        {
            // Database failures are treated as recoverable: the loop keeps running, the form shows
            // the connection as down until DisplayDbConnectionIsOk is called, and the connector is
            // reset.
            if (e.Exception is System.Data.EntityException)
            {
                _log.Error("Can't connect to DB", e.Exception);
                if (_mainForm != null)
                {
                    _mainForm.ShowDbConnectionStatus(false);    
                }
                DbConnector.ResetDbConnector();
            }
            else
            {
                _log.Fatal("An error occured. Program will close.\n" , e.Exception);
                try
                {
                    VideosrvLibrary.MsgDlgForm.Instance.ShowError(Properties.Resources.MES_FATAL_ERROR);
                }
                finally
                {
                    // Released here because Environment.Exit below stops Main from ever reaching
                    // its own ReleaseMutex after Application.Run.
                    _singleInstance.ReleaseMutex();
                    Application.Exit();
                    // Mono's Application.Exit ends only the innermost message loop (an open dialog's)
                    Environment.Exit(1);
                }
            }
        }
        #endregion

        /// <summary>
        /// Counterpart of the EntityException branch in handleError; it does nothing until Main has
        /// created the form.
        /// </summary>
        public static void DisplayDbConnectionIsOk()
        {
            if (_mainForm != null)
            {
                _mainForm.ShowDbConnectionStatus(true);
            }
        }
    }
}
