/*
 * Lets the user list, edit, add, remove and activate configurations held by VHostConfigManager.
 * Window_Loaded binds the list to the manager's Configs values. Selecting an item raises
 * lbConfigList_SelectionChanged, which loads that config into the text boxes through
 * loadCurrentConfig. Typing marks the config as edited. Save or Activate validates the boxes and
 * writes them back. _currentConfig is the config being shown. _rollbackSelection lets the handler
 * tell a selection it restored itself from one made by the user. Saving the active config, or
 * activating one, warns when the watched process is running, and closing the window pushes the
 * active config's parameters.
 */
using ADODB;
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Windows;
using System.Windows.Controls;

namespace DRAREREX.ARMSelector
{
  using MSDASC;

  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : Window
  {
    #region Constants

    private const string VHOST_CONFIG_ROOT_KEY = @"SOFTWARE\BraviZa\Environment";
    /// <summary>
    /// Both are passed unchanged to the VHostConfigManager constructor in Window_Loaded.
    /// </summary>
    private const string VHOST_SETTING_PREFIX = "Config_";

    /// <summary>
    /// Matched against the Name column of Win32_Process in baseProductAlert.
    /// </summary>
    private const string INTELLECT_PROCESS_NAME = "intellect.exe";

    #endregion

    #region Members

    private VHostConfigManager _configManager;
    /// <summary>
    /// Stays null until a config is selected and becomes null again when the last config is
    /// removed.
    /// </summary>
    private VHostConfig _currentConfig;

    /// <summary>
    /// Set just before the handler restores the previous selection, because that assignment
    /// re-enters the handler at once; the re-entered call clears it.
    /// </summary>
    private bool _rollbackSelection;

    #endregion

    #region Constructor

    public MainWindow()
    {
      InitializeComponent();
    }

    #endregion

    #region Events handlers

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      _configManager = new VHostConfigManager(VHOST_CONFIG_ROOT_KEY, VHOST_SETTING_PREFIX);

      // The list shows the manager's collection directly, so adds and removes only appear after
      // Items.Refresh().
      LbConfigList.ItemsSource = _configManager.Configs.Values;
      if (LbConfigList.Items.Count > 0)
      {
        // With no configs, nothing is selected and _currentConfig stays null.
        selectActiveConfig();
      }
    }

    /// <summary>
    /// Selects the active config, or the first one when none is active (its activation failed).
    /// Setting SelectedItem raises SelectionChanged at once, and that handler loads the text boxes.
    /// </summary>
    private void selectActiveConfig()
    {
      LbConfigList.SelectedItem = _configManager.Configs.ContainsKey(_configManager.ActiveConfig) ? _configManager.Configs[_configManager.ActiveConfig] : _configManager.Configs.Values.FirstOrDefault();
      _currentConfig = LbConfigList.SelectedItem as VHostConfig;
    }

    private void btnAdd_Click(object sender, RoutedEventArgs e)
    {
      // Selection happens only if the returned name is really a key in Configs.
      string newConfigName = _configManager.AddNewConfig(string.Empty);

      LbConfigList.Items.Refresh();

      if (_configManager.Configs.ContainsKey(newConfigName))
      {
        // This raises the selection handler, which may first ask about unsaved edits of the
        // previous config.
        LbConfigList.SelectedItem = _configManager.Configs[newConfigName];
      }
    }

    private void btnRemove_Click(object sender, RoutedEventArgs e)
    {
      VHostConfig selectedConfig = LbConfigList.SelectedItem as VHostConfig;
      if (selectedConfig != null)
      {
        _configManager.RemoveConfig(selectedConfig.Name);

        LbConfigList.Items.Refresh();

        // If no configs remain, FirstOrDefault gives null and _currentConfig becomes null.
        selectActiveConfig();
      }
    }

    private void lbConfigList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      ListBox s = sender as ListBox;
      if (s != null)
      {
        // True means switch to the new item and drop unsaved text-box edits; false means return to
        // the previous item.
        bool resetChanges = true;

        // The prompt appears only when a different item replaces one being edited, and never
        // during a self-made rollback.
        if (e.RemovedItems.Count > 0 &&
            e.RemovedItems[0] != s.SelectedItem &&
            _currentConfig != null && _currentConfig.Editing)
        {
          if (!_rollbackSelection)
          {
            resetChanges = MsgDlg.Instance.MessageQuery(Properties.Resources.MSG_NEED_SAVE_CHANGES);
          }
        }

        if (resetChanges)
        {
          if (!_rollbackSelection)
          {
            if (_currentConfig != null)
            {
              // Unsaved edits existed only in the text boxes, so clearing the flag discards them.
              _currentConfig.Editing = false;
            }

            VHostConfig selectedConfig = LbConfigList.SelectedItem as VHostConfig;
            if (selectedConfig != null)
            {
              _currentConfig = selectedConfig;
              loadCurrentConfig();

              // Filling the text boxes can raise tb_TextChanged, which sets Editing; resetting it
              // afterwards keeps a freshly loaded config unmarked.
              _currentConfig.Editing = false;
            }
          }
          else
          {
            // The rollback path keeps _currentConfig and the text boxes unchanged, so the edits
            // survive.
            _rollbackSelection = false;
          }

          LbConfigList.Items.Refresh();
        }
        else
        {
          if (e.RemovedItems.Count > 0)
          {
            _rollbackSelection = true;

            // Restores the item that was left.
            LbConfigList.SelectedItem = e.RemovedItems[0];
          }
        }
      }
    }

    private void loadCurrentConfig()
    {
      if (_currentConfig != null)
      {
        TbCaption.Text = _currentConfig.Caption;
        TbAddress.Text = _currentConfig.IpAddress;
        TbPort.Text = _currentConfig.IpPort.ToString(CultureInfo.InvariantCulture);
        TbExportPath.Text = _currentConfig.ExportPath;
        TbAviPlayerPath.Text = _currentConfig.AviPlayerPath;
        // The boxes hold masked text only; the edit buttons start from the config's real strings,
        // and saving just checks that the boxes are not empty.
        TbConnStr.Text = _currentConfig.ConnectionStringMasked;
        TbMainConnStr.Text = _currentConfig.MainConnectionStringMasked;
      }
    }

    private void btnSave_Click(object sender, RoutedEventArgs e)
    {
      if (saveCurrentConfig())
      {
        if (_currentConfig.Active)
        {
          // Parameters are pushed only for the active config, and only after a fully successful
          // save.
          _configManager.UpdateActiveConfigParams();
        }
      }
    }

    /// <summary>
    /// Save config
    /// </summary>
    /// <returns>
    /// Result of operation.
    /// </returns>
    private bool saveCurrentConfig()
    {
      // Every check runs, so all errors show in one pass. Fields that pass are written even when
      // others fail. Editing stays true after any failure, which keeps the italic marker. Without a
      // selected config there is nothing to save.
      if (_currentConfig == null)
      {
        return false;
      }

      bool error = false;
      try
      {
        _currentConfig.Caption = TbCaption.Text;

        // Directory.Exists is false for an empty path, so a blank export path is reported as
        // invalid.
        if (System.IO.Directory.Exists(TbExportPath.Text))
        {
          _currentConfig.ExportPath = TbExportPath.Text;
        }
        else
        {
          MsgDlg.Instance.ShowError(Properties.Resources.MSG_ERR_EXPORT_PATH_IS_INVALID);
          error = true;
        }

        if (System.IO.File.Exists(TbAviPlayerPath.Text))
        {
          _currentConfig.AviPlayerPath = TbAviPlayerPath.Text;
        }
        else
        {
          MsgDlg.Instance.ShowError(Properties.Resources.MSG_ERR_AVI_PLAYER_PATH_IS_INVALID);
          error = true;
        }

        IPAddress ipAddress;
        if (IPAddress.TryParse(TbAddress.Text, out ipAddress))
        {
          // The typed text is stored, not the parsed address in normalized form.
          _currentConfig.IpAddress = TbAddress.Text;
        }
        else
        {
          MsgDlg.Instance.ShowError(Properties.Resources.MSG_ERR_IPADDRESS_IS_INVALID);
          error = true;
        }

        if (TbConnStr.Text == string.Empty)
        {
          MsgDlg.Instance.ShowError(Properties.Resources.MSG_ERR_CSTRING_IS_INVALID);
          error = true;
        }

        if (TbMainConnStr.Text == string.Empty)
        {
          MsgDlg.Instance.ShowError(Properties.Resources.MSG_ERR_MAIN_CSTRING_IS_INVALID);
          error = true;
        }

        int port;
        if (int.TryParse(TbPort.Text, out port))
        {
          // For example, "70000" parses but fails the range check, while "abc" fails to parse;
          // port 0 is accepted.
          if (port >= 0 && port <= 65535)
          {
            _currentConfig.IpPort = port;
          }
          else
          {
            MsgDlg.Instance.ShowError(string.Format(Properties.Resources.MES_ERR_PORT_CHECK_RANGE, 0, 65535));
            error = true;
          }
        }
        else
        {
          MsgDlg.Instance.ShowError(Properties.Resources.MES_ERR_PORT_INVALID);
          error = true;
        }
      }
      catch (Exception ex)
      {
        MsgDlg.Instance.ShowError(ex.Message);
        error = true;
      }
      finally
      {
        // Editing stays true after any failure, so the item keeps its edited marker.
        _currentConfig.Editing = error;
        LbConfigList.Items.Refresh();

        if (!error && _currentConfig.Active)
        {
          baseProductAlert();
        }
      }

      return !error;
    }

    private void tb_TextChanged(object sender, TextChangedEventArgs e)
    {
      // Marks the current config as edited; the refresh makes the list show the marker.
      _currentConfig.Editing = true;
      LbConfigList.Items.Refresh();
    }

    private void btnEditConnStr_Click(object sender, RoutedEventArgs e)
    {
      string connStr = _currentConfig.ConnectionString;

      try
      {
        // Any exception from creating the dialog object is caught below and leaves the stored
        // string unchanged.
        editConnectionString(ref connStr);

        // If the result lacks any of these case-sensitive keys, the old string is kept. Exceptions
        // are shown and also leave it unchanged.
        if (connStr != string.Empty && connStr.Contains("Provider") && connStr.Contains("Initial Catalog") && connStr.Contains("Data Source"))
        {
            _currentConfig.ConnectionString = connStr;
            TbConnStr.Text = _currentConfig.ConnectionStringMasked;
        }
      }
      catch (Exception ex)
      {
        MsgDlg.Instance.ShowError(ex.Message);
      }
    }

    private void BtnMainConnStr_Click(object sender, RoutedEventArgs e)
    {
      string connStr = _currentConfig.MainConnectionString;

      try
      {
        editConnectionString(ref connStr);

        if (connStr != string.Empty && connStr.Contains("Provider") && connStr.Contains("Initial Catalog") && connStr.Contains("Data Source"))
        {
          _currentConfig.MainConnectionString = connStr;
          TbMainConnStr.Text = _currentConfig.MainConnectionStringMasked;
        }
      }
      catch (Exception ex)
      {
        MsgDlg.Instance.ShowError(ex.Message);
      }
    }

    private void editConnectionString(ref string connStr)
    {
        // Creates the COM object for the CLSID and casts it to DataLinks; a failure here reaches
        // the caller's catch.
        var dataLinks = (DataLinks)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("2206CDB2-19C1-11D1-89E0-00C04FD7A829")));

        // An empty string opens the dialog for a new connection. Otherwise the existing string is
        // preloaded into a connection object and edited.
        if (connStr == string.Empty)
        {
          // Create new connection string
          try
          {
            var adoConnection = (_Connection)dataLinks.PromptNew();
            // A null result leaves connStr unchanged.
            if (adoConnection != null)
            {
              connStr = adoConnection.ConnectionString;
            }
          }
          catch (Exception ex)
          {
            // Errors are shown and swallowed here, so the caller keeps its old string.
            MsgDlg.Instance.ShowError(ex.ToString());
          }
        }
        else
        {
          var adoConnection = (ADODB.Connection)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("00000514-0000-0010-8000-00AA006D2EA4")));
          adoConnection.ConnectionString = connStr;

          // PromptEdit takes a ref object. Because oConn refers to the same connection, the edited
          // string is read back from adoConnection.
          object oConn = adoConnection;

          try
          {
            if (dataLinks.PromptEdit(ref oConn))
            {
              connStr = adoConnection.ConnectionString;
            }
          }
          catch (Exception ex)
          {
            MsgDlg.Instance.ShowError(ex.ToString());
          }
        }
    }

    private void btnEditExportPath_Click(object sender, RoutedEventArgs e)
    {
      System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
      folderDialog.SelectedPath = TbExportPath.Text;
      if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        // For example, C:\Export becomes C:\Export\, which still passes the Directory.Exists check
        // on save.
        TbExportPath.Text = folderDialog.SelectedPath + Path.DirectorySeparatorChar;
      }
    }

    private void btnEditAviPlayerPath_Click(object sender, RoutedEventArgs e)
    {
      System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();
      fileDialog.FileName = TbAviPlayerPath.Text;
      fileDialog.Filter = Properties.Resources.LBL_CFG_AVI_PLAYER_FILTER;
      if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        TbAviPlayerPath.Text = fileDialog.FileName;
      }
    }

    private void btnActivate_Click(object sender, RoutedEventArgs e)
    {
      // Activation is attempted only after the shown values pass validation and are saved.
      if (saveCurrentConfig())
      {
        if (_configManager.ActivateConfig(_currentConfig.Name))
        {
          // Refreshes the list so the item templates show the new active state.
          LbConfigList.Items.Refresh();

          baseProductAlert();
        }
      }
    }

    private void Window_Closing(object sender, CancelEventArgs e)
    {
      // Pending edits that fail validation cancel the close, so the window stays open and the
      // errors are visible.
      if (_currentConfig != null && _currentConfig.Editing && !saveCurrentConfig())
      {
        e.Cancel = true;
        return;
      }

      // Without an active config (none was loaded, or its activation failed) nothing is pushed.
      if (_configManager.Configs.ContainsKey(_configManager.ActiveConfig))
      {
        _configManager.UpdateActiveConfigParams();
      }
    }

    #endregion

    public bool IsProcessRunning(string processName, string cmdLine)
    {
      // Doubles backslashes and escapes single quotes so the name fits inside a quoted WQL string.
      // For example, a'b becomes a\'b. A null name is treated as empty.
      string safeName = (processName ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
      string selectstr = string.Format("select CommandLine from Win32_Process where Name='{0}'", safeName);
      try
      {
        using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(selectstr))
        using (ManagementObjectCollection retObjectCollection = searcher.Get())
        foreach (ManagementObject retObject in retObjectCollection)
        {
          // An empty cmdLine matches any command line, also an unreadable (null) one. Any exception
          // during the query yields false.
          using (retObject)
          {
            if ((retObject["CommandLine"]?.ToString() ?? string.Empty).Contains(cmdLine))
              return true;
          }
        }
      }
      catch
      {
      }

      return false;
    }

    private void baseProductAlert()
    {
      // An empty command-line filter matches any running instance with that process name.
      if (IsProcessRunning(INTELLECT_PROCESS_NAME, string.Empty))
      {
        MsgDlg.Instance.ShowWarning(Properties.Resources.MSG_SHOULD_RESTART);
      }
    }
  }
}
