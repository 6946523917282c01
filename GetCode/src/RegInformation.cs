/*
 * Writes or deletes one registry value and reports whether that happened. The key is opened
 * writable in the requested hive, else in CurrentUser, else created in the requested hive; IO,
 * security and access errors are swallowed and yield false.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Security;

namespace GetCode
{
  public static class RegInformation
  {
    public static bool SetValueUsingFullPath(
      string keyPath,
      string keyName,
      object newValue,
      bool isDeleteOnBlankOrDefault = false,
      object defaultValue = null,
      RegistryView regPlatform = RegistryView.Default,
      RegistryHive hive = RegistryHive.LocalMachine
      )
    {
      bool isSuccess = false;
      try
      {
        RegistryKey baseKey =
          RegistryKey.OpenBaseKey(hive, regPlatform);
        using (RegistryKey wowkey =
          baseKey.OpenSubKey(keyPath, true) ??
          RegistryKey.OpenBaseKey(
        RegistryHive.CurrentUser, regPlatform).OpenSubKey(keyPath, true) ??
          RegistryKey.OpenBaseKey(hive, regPlatform).CreateSubKey(keyPath,
        RegistryKeyPermissionCheck.ReadWriteSubTree))
        {
          if (wowkey != null)
          {
            if (isDeleteOnBlankOrDefault)
            {
              // With deletion enabled, null, a value equal to defaultValue, or an empty string
              // removes the value instead of writing it; passing false to DeleteValue means an
              // absent value raises no error.
              if (newValue == null || newValue.Equals(defaultValue) || newValue is string && (string)newValue == string.Empty)
              {
                // Use default value so delete current one.
                wowkey.DeleteValue(keyName, false);
              }
              else
                wowkey.SetValue(keyName, newValue ?? string.Empty);
            }
            else
              wowkey.SetValue(keyName, newValue ?? string.Empty);
            // Stays false when no key could be opened or created, so callers can tell a skipped
            // write from a done one.
            isSuccess = true;
          }
        }
      }
      catch (IOException)
      {
      }
      catch (SecurityException)
      {
      }
      catch (UnauthorizedAccessException)
      {
      }

      return isSuccess;
    }
  }
}
