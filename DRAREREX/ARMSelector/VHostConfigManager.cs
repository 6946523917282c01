/*
 * Manages a numbered set of configurations. Each is a local-machine registry subkey under a root
 * key, loaded into a VHostConfig through its own RegistryBinding and tracked in two dictionaries
 * keyed by the subkey name. A GlobalSettings object bound to values at the root key holds the
 * active name and the count. The constructor loads those globals, wipes the subkeys when the count
 * is zero, loads the configurations, and creates a default if none loaded. Activating a
 * configuration writes its values to the service's registry keys and hands both connection strings
 * to an external tool.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using System.Diagnostics;
using System.Linq.Expressions;
using System.Text;
using Microsoft.Win32;

using DRAREREX.Misc;
using DRAREREX.IIDK;


namespace DRAREREX.ARMSelector
{
  class VHostConfigManager
  {
    //constants
    const string GLB_CURRENTLY_ACTIVE = @"ActiveSetting";
    /// <summary>
    /// Value names at the root key that store the active configuration name and the configuration
    /// count.
    /// </summary>
    const string GLB_TOTAL_ENV_COUNT = @"Count";

    const string SET_CAPTION = @"Caption";
    const string SET_CONNECTION_STRING = @"ConnectionString";
    const string SET_MAIN_CONNECTION_STRING = @"MainConnectionString";
    const string SET_VHOST_ADDRESS = @"VHostAddress";
    const string SET_VHOST_PORT = @"VHostPort";
    const string SET_EXPORT_PATH = @"ExportPath";
    const string SET_AVI_PLAYER_PATH = @"AviPlayerPath";

    //configuration default values
    const string CFG_DEFAULT_ADDRESS = @"127.0.0.1";
    /// <summary>
    /// The CFG_DEFAULT values seed configurations loaded at startup or created as the default. The
    /// CFG_NEW values below seed those added through AddNewConfig.
    /// </summary>
    const string CFG_DEFAULT_PORT = @"7755";
    const string CFG_DEFAULT_EXPORT_PATH = @"";
    const string CFG_DEFAULT_AVI_PLAYER_PATH = @"";
    const string CFG_DEFAULT_CONNECTION_STRING = @"";

    //new configuration values
    const string CFG_NEW_ADDRESS = @"127.0.0.1";
    const string CFG_NEW_PORT = @"7755";
    const string CFG_NEW_EXPORT_PATH = @"";
    const string CFG_NEW_AVI_PLAYER_PATH = @"";
    const string CFG_NEW_CONNECTION_STRING = @"";

    readonly string _vhostConfigRootKey;
    readonly string _vhostSettingPrefix;

    readonly string CFG_DEFAULT_CAPTION;
    readonly string CFG_NEW_CAPTION;
    

    readonly GlobalSettings _glbSettings;
    readonly RegistryBinding _glbSettingsBinding;

    /// <summary>
    /// Both dictionaries share keys: every add and every remove in the shown code touches both.
    /// </summary>
    readonly Dictionary<string, VHostConfig> _cfgList;
    readonly Dictionary<string, RegistryBinding> _cfgListBinding;

    public Dictionary<string, VHostConfig> Configs
    {
      get { return _cfgList; }
    }

    public string ActiveConfig
    {
      get { return _glbSettings.ActiveSettingName; }
    }

    public VHostConfigManager(string rootKey, string configPrefix)
    {
      CFG_DEFAULT_CAPTION = Properties.Resources.CFG_DEFAULT_CAPTION;
      CFG_NEW_CAPTION = Properties.Resources.CFG_NEW_CAPTION;

      _cfgList = new Dictionary<string, VHostConfig>();
      _cfgListBinding = new Dictionary<string, RegistryBinding>();

      _vhostConfigRootKey = rootKey;
      _vhostSettingPrefix = configPrefix;

      _glbSettings = new GlobalSettings();
      _glbSettingsBinding = new RegistryBinding(_glbSettings);

      Expression<Func<string>> activeSettingNameExpression = () => _glbSettings.ActiveSettingName;
      Expression<Func<int>> countExpression = () => _glbSettings.Count;

      _glbSettingsBinding.BindUsingFullPath(activeSettingNameExpression, _vhostConfigRootKey, GLB_CURRENTLY_ACTIVE, string.Empty);
      _glbSettingsBinding.BindUsingFullPath(countExpression, _vhostConfigRootKey, GLB_TOTAL_ENV_COUNT, string.Empty);
      _glbSettingsBinding.Load();

      // A zero count deletes every subkey under the root and clears the active name before
      // anything is loaded.
      if (_glbSettings.Count == 0)
      {
        resetEnvironment();
      }

      // Names are generated from 1 upward. A number with no existing subkey gets no binding and is
      // skipped, so numbering moves on until the dictionary holds Count entries. For example, with
      // Count 2 and subkeys 001 and 003, the loop tries 001, 002 and 003, then stops.
      int count = 0;
      while (_cfgList.Count < _glbSettings.Count)
      {
        string configName = getConfigName(count + 1);
        var binder = loadAndBindConfig(configName, CFG_DEFAULT_CAPTION, CFG_DEFAULT_ADDRESS, CFG_DEFAULT_PORT, CFG_DEFAULT_CONNECTION_STRING, CFG_DEFAULT_EXPORT_PATH, CFG_DEFAULT_AVI_PLAYER_PATH, false);

        if (binder != null)
        {
          binder.Load();
          _cfgList[configName].Active = configName == _glbSettings.ActiveSettingName;
        }

        count++;
      }

      // If nothing loaded, a default is created from the service's current registry values and
      // activated, which writes those values back out.
      if (_cfgList.Count == 0)
      {
        ActivateConfig(createDefaultConfig());
      }

    }


    /// <summary>
    /// Starts numbering from the global count plus one, and getConfigName still skips names already
    /// in use. An empty caption falls back to the resource text. The new name is returned.
    /// </summary>
    public string AddNewConfig(string caption = @"")
    {
      var configName = getConfigName(_glbSettings.Count + 1);
      if (caption == string.Empty) { caption = CFG_NEW_CAPTION; }
      var binder = loadAndBindConfig(configName, caption, CFG_NEW_ADDRESS, CFG_NEW_PORT, CFG_NEW_CONNECTION_STRING, CFG_NEW_EXPORT_PATH, CFG_NEW_AVI_PLAYER_PATH, true);

      if (binder != null)
      {
        //save, otherwise empty entry will be deleted on exit
        binder.Save();

        _glbSettings.Count += 1;
      }

      return configName;
    }

    /// <summary>
    /// Deletes the subkey, drops both dictionary entries and lowers the count. Removing the active
    /// configuration passes activation to the first remaining entry, or to a newly created default
    /// when none remain.
    /// </summary>
    public void RemoveConfig(string name)
    {
      using (var key = Registry.LocalMachine.OpenSubKey(_vhostConfigRootKey, true))
      {
        if (key != null)
        {
          key.DeleteSubKey(name);
        }
      }

      _cfgList.Remove(name);
      _cfgListBinding.Remove(name);

      _glbSettings.Count -= 1;

      if (_glbSettings.ActiveSettingName == name)
      {
        // The name is cleared first, so a failed activation rolls back to an empty name rather
        // than to the deleted one.
        _glbSettings.ActiveSettingName = "";
        string replacement = _cfgList.Count > 0 ? _cfgList.Keys.First() : createDefaultConfig();
        ActivateConfig(replacement);
      }
    }

    /// <summary>
    /// Indexes the dictionary by the active name, so that name must be present. The
    /// non-short-circuiting &amp;= runs every step even after one fails. The result is true only if
    /// all registry writes succeed and both tool launches happen, so an empty connection string
    /// makes it false.
    /// </summary>
    public bool UpdateActiveConfigParams()
    {
      bool fRet;

      VHostConfig config = _cfgList[_glbSettings.ActiveSettingName];

      fRet = DRAREREXRegInfo.SetValueUsingFullPath(VHostConst.VHOST_SERVICE_PATH, VHostConst.VHOST_IPADDRESS_KEY, config.IpAddress);
      fRet &= DRAREREXRegInfo.SetValueUsingFullPath(VHostConst.VHOST_SERVICE_PATH, VHostConst.VHOST_IPPORT_KEY, config.IpPort.ToString());
      // The stored, encrypted monitor string goes to the registry as it is; the tool calls below
      // receive the decrypted forms.
      fRet &= DRAREREXRegInfo.SetValueUsingFullPath(VHostConst.VHOST_CONNECTION_STRING_PATH, VHostConst.VHOST_CONNECTION_STRING_KEY, config.ConnectionStringRaw);
      fRet &= DRAREREXRegInfo.SetValueUsingFullPath(VHostConst.VHOST_SERVICE_PATH, SET_EXPORT_PATH, config.ExportPath);
      fRet &= DRAREREXRegInfo.SetValueUsingFullPath(VHostConst.VHOST_SERVICE_PATH, SET_AVI_PLAYER_PATH, config.AviPlayerPath);

      //Записываем строки соединения в idb
      fRet &= UpdateConnectionStringByIdb(config.ConnectionString, VHostConst.INTELLECT_MONITORSSTV_DB_NAME);
      fRet &= UpdateConnectionStringByIdb(config.MainConnectionString, VHostConst.INTELLECT_MAIN_DB_NAME);

      return fRet;
    }

    /// <summary>
    /// Returns true once the tool has been launched, without waiting for it or checking its exit
    /// code. An empty CS, an empty tool folder or a missing idb.exe each return false without
    /// running anything.
    /// </summary>
    public bool UpdateConnectionStringByIdb(string CS, string NameDB)
    {
      bool fRet = false;

      //Проверка, чтобы строка соединения не являлась пустой
      if (!String.IsNullOrEmpty(CS)
          && !string.IsNullOrEmpty(_glbSettings.IdbPath))
      {
        var idbFilePath = Path.Combine(_glbSettings.IdbPath, VHostConst.IDB_FILENAME);

        if (File.Exists(idbFilePath))
        {
          //Команда в idb
          var strConnectParams = "/set_cs" + " " + quoteArgument(NameDB + "=" + CS);

          //Запускаем idb с командой
          Process.Start(idbFilePath, strConnectParams)?.Dispose();

          fRet = true;
        }
      }

      return fRet;
    }

    /// <summary>
    /// Quotes one argument under the usual Windows command-line parsing rules. Backslashes are
    /// literal except before a quote, where they are doubled and one more is added to escape the
    /// quote. Trailing backslashes are doubled because the closing quote follows. For example, a\"b
    /// becomes "a\\\"b" and dir\ becomes "dir\\".
    /// </summary>
    static string quoteArgument(string arg)
    {
      var sb = new StringBuilder("\"");
      int backslashes = 0;
      foreach (var ch in arg)
      {
        if (ch == '\\') { backslashes++; continue; }
        sb.Append('\\', ch == '"' ? backslashes * 2 + 1 : backslashes);
        sb.Append(ch);
        backslashes = 0;
      }
      sb.Append('\\', backslashes * 2);
      return sb.Append('"').ToString();
    }

    /// <summary>
    /// Switches only to a known name that differs from the current one. On success the Active flag
    /// moves from the previous entry to the new one; on failure the previous name is restored. The
    /// second check rewrites the parameters whenever the name is active. So a successful switch
    /// writes them twice, and activating the current name again rewrites them but returns false.
    /// </summary>
    public bool ActivateConfig(string configName)
    {
      bool fRet = false;
      if (_glbSettings.ActiveSettingName != configName && _cfgList.ContainsKey(configName))
      {
        string prevActiveConfigName = _glbSettings.ActiveSettingName;
        _glbSettings.ActiveSettingName = configName;
        fRet = UpdateActiveConfigParams();
        if (fRet)
        {
          if ( _cfgList.ContainsKey(prevActiveConfigName) )
          {
            _cfgList[prevActiveConfigName].Active = false;
          }
          
          _cfgList[configName].Active = true;
        }
        else
        {
          _glbSettings.ActiveSettingName = prevActiveConfigName; //rollback to previous active config
        }
      }

      if (_glbSettings.ActiveSettingName == configName && _cfgList.ContainsKey(configName))
      {
        UpdateActiveConfigParams();
      }

      return fRet;
    }

    /// <summary>
    /// Numbers the new entry from the dictionary size and seeds it from the service's current
    /// registry values in the 32-bit view, falling back to the defaults. The monitor string is
    /// copied in its stored form. The main string comes from the native helper and is encrypted
    /// before it goes into MainConnectionStringRaw.
    /// </summary>
    string createDefaultConfig()
    {
      string defaultConfigName = getConfigName(_cfgList.Count + 1);
      var binder = loadAndBindConfig(defaultConfigName, CFG_DEFAULT_CAPTION, CFG_DEFAULT_ADDRESS, CFG_DEFAULT_PORT, CFG_DEFAULT_CONNECTION_STRING, CFG_DEFAULT_EXPORT_PATH, CFG_DEFAULT_AVI_PLAYER_PATH, true);
      
      if (binder != null)
      {
        // Чтение из реестра IP адреса для VHost
        var address = DRAREREXRegInfo.GetValueUsingFullPath(VHostConst.VHOST_SERVICE_PATH, VHostConst.VHOST_IPADDRESS_KEY, CFG_DEFAULT_ADDRESS, false, RegistryView.Registry32);
        var port = DRAREREXRegInfo.GetValueUsingFullPath(VHostConst.VHOST_SERVICE_PATH, VHostConst.VHOST_IPPORT_KEY, CFG_DEFAULT_PORT, false, RegistryView.Registry32);

        // Чтение из реестра строки соединения (для монитора)
        var cs = DRAREREXRegInfo.GetValueUsingFullPath(VHostConst.VHOST_CONNECTION_STRING_PATH, VHostConst.VHOST_CONNECTION_STRING_KEY, string.Empty, false, RegistryView.Registry32);
        var CS_MAIN = DrarerexConnectionString.Get(VHostConst.INTELLECT_MAIN_DB_NAME);
        _cfgList[defaultConfigName].CryptCS(ref CS_MAIN);

        // Чтение из реестра пути, куда экспортировать файл
        var exportPath = DRAREREXRegInfo.GetValueUsingFullPath(VHostConst.VHOST_SERVICE_PATH, SET_EXPORT_PATH, string.Empty, false, RegistryView.Registry32);

        // Чтение из реестра пути до AviPlayer.exe
        var aviPlayerPath = DRAREREXRegInfo.GetValueUsingFullPath(VHostConst.VHOST_SERVICE_PATH, SET_AVI_PLAYER_PATH, string.Empty, false, RegistryView.Registry32);

        _cfgList[defaultConfigName].IpAddress = address;
        _cfgList[defaultConfigName].ConnectionStringRaw = cs;
        _cfgList[defaultConfigName].MainConnectionStringRaw = CS_MAIN;
        _cfgList[defaultConfigName].ExportPath = exportPath;
        _cfgList[defaultConfigName].AviPlayerPath = aviPlayerPath;

        int portValue;
        // A non-numeric stored port falls back to the default: "abc" fails to parse, so the port
        // becomes 7755.
        if (int.TryParse(port, out portValue))
        {
          _cfgList[defaultConfigName].IpPort = portValue;
        }
        else if (int.TryParse(CFG_DEFAULT_PORT, out portValue))
        {
          _cfgList[defaultConfigName].IpPort = portValue;
        }

        binder.Save();

        // The count is set to the dictionary size rather than incremented.
        _glbSettings.Count = _cfgList.Count;
      }

      return defaultConfigName;
    }

    /// <summary>
    /// Opens the subkey read-only only to test that it exists; a missing key returns null unless
    /// createIfNotExists is set. Both connection strings are bound through the Raw properties, so
    /// the registry holds encrypted text, and they share one default. Nothing is read or written
    /// here: callers Load or Save the returned binding. Dictionary.Add throws on a name that is
    /// already present.
    /// </summary>
    RegistryBinding loadAndBindConfig(string name, string defaultCaption, string defaultIpAddress, string defaultPort, string defaultConnectionString, string defaultExportPath, string defaultAviPlayerPath, bool createIfNotExists = false)
    {
      var config = new VHostConfig(name);
      RegistryBinding binder = null;
      var keyname = Path.Combine(_vhostConfigRootKey, name);
      var key = Registry.LocalMachine.OpenSubKey(keyname);

      if (key != null || createIfNotExists)
      {
        binder = new RegistryBinding(config);

        Expression<Func<string>> caption             = () => config.Caption;
        Expression<Func<string>> ipAddress           = () => config.IpAddress;
        Expression<Func<int>> ipPort                 = () => config.IpPort;
        Expression<Func<string>> connectionString    = () => config.ConnectionStringRaw;
        Expression<Func<string>> mainConnectionString= () => config.MainConnectionStringRaw;
        Expression<Func<string>> exportPath          = () => config.ExportPath;
        Expression<Func<string>> aviPlayerPath       = () => config.AviPlayerPath;

        binder.BindUsingFullPath(caption, keyname, SET_CAPTION, defaultCaption);
        binder.BindUsingFullPath(ipAddress, keyname, SET_VHOST_ADDRESS, defaultIpAddress);
        binder.BindUsingFullPath(ipPort, keyname, SET_VHOST_PORT, defaultPort);
        binder.BindUsingFullPath(connectionString, keyname, SET_CONNECTION_STRING, defaultConnectionString);
        binder.BindUsingFullPath(mainConnectionString, keyname, SET_MAIN_CONNECTION_STRING, defaultConnectionString);
        binder.BindUsingFullPath(exportPath, keyname, SET_EXPORT_PATH, defaultExportPath);
        binder.BindUsingFullPath(aviPlayerPath, keyname, SET_AVI_PLAYER_PATH, defaultAviPlayerPath);

        _cfgList.Add(name, config);
        _cfgListBinding.Add(name, binder);
      }

      key?.Close();
      return binder;
    }

    /// <summary>
    /// A positive index is used as the number; otherwise the dictionary size plus one is used. The
    /// number is padded to three digits after the prefix, so 7 gives "007" and 1234 stays "1234". A
    /// name already in the dictionary retries with the next index.
    /// </summary>
    string getConfigName(int index = -1)
    {
      int count = index > 0 ? index: _cfgList.Count + 1;
      string cfgName = string.Format("{0:000}", count);
      string configName = _vhostSettingPrefix + cfgName;
      if (_cfgList.ContainsKey(configName))
      {
        return getConfigName(index = index + 1);
      }
      
      return configName;
    }

    /// <summary>
    /// Lists the root's subkeys through a read-only handle, deletes each one by its full path, then
    /// clears the active name and the count.
    /// </summary>
    void resetEnvironment()
    {
      var key = Registry.LocalMachine.OpenSubKey(_vhostConfigRootKey);
      if (key != null)
      {
        var subkeys = key.GetSubKeyNames();

        foreach (var sk in subkeys)
        {
          Registry.LocalMachine.DeleteSubKey(Path.Combine(_vhostConfigRootKey, sk));
        }

        key.Close();
      }

      _glbSettings.ActiveSettingName = string.Empty;
      _glbSettings.Count = 0;
    }
  }
}
