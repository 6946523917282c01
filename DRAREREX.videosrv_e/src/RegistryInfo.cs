/*
 * Reads and writes registry values by full key path, trying the local-machine hive first and the
 * current-user hive second. Reads return text and log any exception. Writes report success as a
 * boolean and silently absorb I/O, security and access errors.
 */
using System;
using System.Linq;
using System.Security;
using System.IO;
using log4net;

namespace DRAREREX.videosrv_e
{
    public static class RegistryInfo
    {
        /// <summary>
        /// Key paths relative to a hive root, in the form that keyPath expects.
        /// </summary>
        public const string REGISTRY_PATH_MONITORING = @"SOFTWARE\BraviZa\MonitorSSTV";
        public const string REGISTRY_PATH_VHOST = @"SOFTWARE\BraviZa\VHOST\VHostService";
        public const string REGISTRY_PATH_INTELLECT = @"SOFTWARE\DRAREREX\Intellect";

        private static readonly ILog _log = log4net.LogManager.GetLogger(typeof(RegistryInfo));


        /// <summary>
        /// The value is turned into text with ToString. If neither hive holds the value, the result
        /// is null, not defaultValue. defaultValue comes back only when opening or reading a key
        /// throws.
        /// </summary>
        public static string GetValueUsingFullPath(string keyPath, string keyName, string defaultValue)
        {
            string value = defaultValue;
            object v = null;
            try
            {
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath))
                {
                    if (key != null)
                    {
                        v = key.GetValue(keyName, null);

                        key.Close();
                    }
                }
                // The current-user hive is read only when the local-machine key is missing or has
                // no such value.
                if (v == null)
                {
                    using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyPath))
                    {
                        if (key != null)
                        {
                            v = key.GetValue(keyName, null);
                            key.Close();
                        }
                    }
                }
                value = v != null ? v.ToString() : null;
            }
            catch (Exception ex)
            {
                _log.Error("An error occured while read from registry", ex);
            }
            return value;
        }

        /// <summary>
        /// Opens keyPath for writing in the given hive, then in the current-user hive. Only if both
        /// are missing does it create the key in the given hive. regPlatform selects the registry
        /// view used for each open.
        /// </summary>
        public static bool SetValueUsingFullPath(string keyPath, string keyName, object newValue, bool isDeleteOnBlankOrDefault = false, object defaultValue = null, 
            Microsoft.Win32.RegistryView regPlatform = Microsoft.Win32.RegistryView.Default, Microsoft.Win32.RegistryHive hive = Microsoft.Win32.RegistryHive.LocalMachine)
        {
            var isOk = false;

            try
            {
                using (
                    Microsoft.Win32.RegistryKey key =
                        Microsoft.Win32.RegistryKey.OpenBaseKey(hive, regPlatform).OpenSubKey(keyPath, true) ??
                        Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser, regPlatform).OpenSubKey(keyPath, true) ??
                        Microsoft.Win32.RegistryKey.OpenBaseKey(hive, regPlatform).CreateSubKey(keyPath, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    if (key != null)
                    {
                        // With isDeleteOnBlankOrDefault set, a null, empty-string or
                        // defaultValue-equal newValue removes the value. For example, newValue 0
                        // with defaultValue 0 deletes it, because boxed 0 equals boxed 0. Passing
                        // false means no error if the value is already absent.
                        if (isDeleteOnBlankOrDefault && (newValue == null || newValue.Equals(defaultValue) || newValue as string == string.Empty))
                        {
                            key.DeleteValue(keyName, false);
                        }
                        else
                        {
                            // Null is written as an empty string, because SetValue does not accept
                            // null.
                            key.SetValue(keyName, newValue ?? string.Empty);
                        }
                        isOk = true;
                    }
                }
            }
            catch (IOException) { }
            catch (SecurityException) { }
            catch (UnauthorizedAccessException) { }

            // Stays false when no key could be opened or created, or when one of the absorbed
            // exceptions interrupted the write.
            return isOk;
        }
    }
}
