/*
 * Holds the two global values that the configuration manager persists: the active configuration
 * name and the configuration count. Each raises PropertyChanged only when its value actually
 * changes. The constructor works out, once, the folder that holds the external database tool.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.IO;
using Microsoft.Win32;

using DRAREREX.Misc;

namespace DRAREREX.ARMSelector
{
  class GlobalSettings: INotifyPropertyChanged
  {
    private string _activeSetting;
    private int _settingsCount;

    private readonly string _idbPath;

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void onPropertyChanged([CallerMemberName] string propertyName = null)
    {
      var handler = PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    public GlobalSettings()
    {
      _activeSetting = string.Empty;
      _settingsCount = 0;

      // Reads from the 32-bit registry view. Only an exact, case-sensitive "Client" install type
      // puts the tool in the Vhost\SYSTEM subfolder of the install directory; any other value,
      // including an empty one, uses the install directory itself.
      var installType = DRAREREXRegInfo.GetValueUsingFullPath(VHostConst.REGISTRY_PATH_INTELLECT, VHostConst.INTELLECT_INSTALL_TYPE_KEY, string.Empty, false, RegistryView.Registry32);
      if (installType.Equals("Client"))
      {
        _idbPath = Path.Combine(DRAREREXRegInfo.GetValueUsingFullPath(VHostConst.REGISTRY_PATH_INTELLECT, VHostConst.INTELLECT_INSTALL_DIR_KEY, string.Empty, false, RegistryView.Registry32), @"Vhost\SYSTEM\");
      }
      else
      {

        _idbPath = DRAREREXRegInfo.GetValueUsingFullPath(VHostConst.REGISTRY_PATH_INTELLECT, VHostConst.INTELLECT_INSTALL_DIR_KEY, string.Empty, false, RegistryView.Registry32);
      }
    }

    public string ActiveSettingName
    {
      get { return _activeSetting; }
      // The equality check stops a same-value assignment from raising a notification.
      set { if (value != _activeSetting) { _activeSetting = value; onPropertyChanged(); } }
    }

    public string IdbPath
    {
      get { return _idbPath; }
    }

    public int Count
    {
      get { return _settingsCount; }
      set { if (value != _settingsCount) { _settingsCount = value; onPropertyChanged(); } }
    }
  }
}
