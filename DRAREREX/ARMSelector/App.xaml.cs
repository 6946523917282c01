/*
 * Starts the WPF application only after it finds the satellite resource DLL for this assembly in
 * the localization folder named by IntellectSetting. If the file is missing, a WinForms message
 * box reports the path and Main returns without creating any window. Otherwise the static
 * UILocalizer is stored before the App object exists, then MainWindow.xaml is set as the startup
 * page and the message loop runs.
 */
namespace DRAREREX.ARMSelector
{
  using System;
  using System.IO;
  using System.Reflection;
  using System.Windows;
  using System.Windows.Forms;

  using DRAREREX.AppSetting;
  using DRAREREX.LocalizationForm;

  /// <summary>
  /// Логика взаимодействия для App.xaml.
  /// </summary>
  public class App : System.Windows.Application
  {
    #region Constants

    /// <summary>
    /// Appended to the executing assembly's simple name: an assembly named X looks for
    /// X.resources.dll.
    /// </summary>
    private const string RESOURCE_FILE_SUFFIX = ".resources.dll";

    #endregion

    #region Static members

    /// <summary>
    /// Localization helper.
    /// </summary>
    public static UILocalizer LocHelper;
    #endregion

    #region Public methods

    /// <summary>
    /// InitializeComponent.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    public void InitializeComponent ()
    {
      this.StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);
    }

    /// <summary>
    /// Application entry point.
    /// </summary>
    [System.STAThreadAttribute()]
    [System.Diagnostics.DebuggerNonUserCode()]
    public static void Main()
    {
      IntellectSetting settings = IntellectSetting.Get();
      string resFileName = Path.Combine(settings.CurrentLocalizationPath, Assembly.GetExecutingAssembly().GetName().Name + RESOURCE_FILE_SUFFIX);
      if (!File.Exists(resFileName))
      {
          System.Windows.Forms.MessageBox.Show(string.Format("Resource file not found: {0}.\nApplication will be closed.", resFileName), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
          // No Application object has been created yet, so returning here simply ends the process.
          return;
      }

      // Set before any window is created, so windows can read it through App.LocHelper.
      LocHelper = UILocalizer.Get();

      App app = new App();
      app.InitializeComponent();
      // Blocks until the application shuts down.
      app.Run();
    }
    #endregion
  }
}
