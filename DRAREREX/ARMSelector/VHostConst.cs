/*
 * Holds the registry paths and value names the selector reads and writes, the two database names
 * passed to the external tool, and that tool's file name.
 */
namespace DRAREREX.ARMSelector
{
  class VHostConst
  {
    // reading/writing registry
    public const string VHOST_CONNECTION_STRING_PATH = @"SOFTWARE\BraviZa\MonitorSSTV";
    public const string VHOST_CONNECTION_STRING_KEY = @"MONCONNECT";

    /// <summary>
    /// Each name is sent to idb.exe as the left side of name=connection string: the first with the
    /// monitor string, the second with the main one.
    /// </summary>
    public const string INTELLECT_MONITORSSTV_DB_NAME = @"monitorsstv";
    public const string INTELLECT_MAIN_DB_NAME = @"monitorsstv_main";

    public const string VHOST_SERVICE_PATH = @"SOFTWARE\BraviZa\VHOST\VHostService";
    public const string VHOST_IPADDRESS_KEY = @"IPAddress";
    public const string VHOST_IPPORT_KEY = @"IPPort";
    public const string VHOST_EXPORT_PATH_KEY = @"ExportPath";
    public const string VHOST_AVI_PLAYER_PATH_KEY = @"AviPlayerPath";

    public const string REGISTRY_PATH_INTELLECT = @"SOFTWARE\DRAREREX\Intellect";
    public const string INTELLECT_INSTALL_DIR_KEY = @"InstallPath";
    public const string INTELLECT_INSTALL_TYPE_KEY = @"InstallType";

    public const string IDB_FILENAME = @"idb.exe";
  }
}
