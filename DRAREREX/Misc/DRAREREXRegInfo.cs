using System;
using System.Diagnostics;
using System.IO;
using System.Security;
using Microsoft.Win32;

namespace DRAREREX.Misc
{
    /// <summary>
    /// Чтение и запись значений реестра по полному пути ключа (общий помощник программ).
    /// </summary>
    public static class DRAREREXRegInfo
    {
        /// <summary>
        /// Ищет значение сначала в LocalMachine, затем в CurrentUser (в указанном представлении реестра).
        /// Найденное значение возвращается как текст (ToString), каков бы ни был его тип. Если значения нет ни там,
        /// ни там: null при isNullIfNotExists, иначе defaultValue; defaultValue и при ошибке чтения.
        /// </summary>
        public static string GetValueUsingFullPath(string keyPath, string keyName, string defaultValue,
            bool isNullIfNotExists = true, RegistryView regPlatform = RegistryView.Default)
        {
            string value = defaultValue;
            try
            {
                object v = null;
                foreach (var hive in new[] { RegistryHive.LocalMachine, RegistryHive.CurrentUser })
                {
                    using (RegistryKey key = RegistryKey.OpenBaseKey(hive, regPlatform).OpenSubKey(keyPath))
                    {
                        if (key != null)
                        {
                            v = key.GetValue(keyName, null);
                        }
                    }
                    if (v != null)
                        break;
                }
                value = v != null ? v.ToString() : (isNullIfNotExists ? null : defaultValue);
            }
            catch (Exception ex)
            {
                Trace.TraceError("An error occured while read from registry: {0}", ex);
            }
            return value;
        }

        /// <summary>
        /// Открывает ключ на запись в указанном разделе, иначе в CurrentUser, иначе создаёт его в указанном разделе.
        /// При isDeleteOnBlankOrDefault null, значение по умолчанию или пустая строка удаляют значение (отсутствие
        /// значения не ошибка); иначе null записывается пустой строкой. Ошибки ввода-вывода, безопасности и доступа
        /// дают false вместо исключения.
        /// </summary>
        public static bool SetValueUsingFullPath(string keyPath, string keyName, object newValue, bool isDeleteOnBlankOrDefault = false, object defaultValue = null,
            RegistryView regPlatform = RegistryView.Default, RegistryHive hive = RegistryHive.LocalMachine)
        {
            var isOk = false;
            try
            {
                using (RegistryKey key =
                    RegistryKey.OpenBaseKey(hive, regPlatform).OpenSubKey(keyPath, true) ??
                    RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, regPlatform).OpenSubKey(keyPath, true) ??
                    RegistryKey.OpenBaseKey(hive, regPlatform).CreateSubKey(keyPath, RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    if (key != null)
                    {
                        if (isDeleteOnBlankOrDefault && (newValue == null || newValue.Equals(defaultValue) || newValue as string == string.Empty))
                        {
                            key.DeleteValue(keyName, false);
                        }
                        else
                        {
                            key.SetValue(keyName, newValue ?? string.Empty);
                        }
                        isOk = true;
                    }
                }
            }
            catch (IOException) { }
            catch (SecurityException) { }
            catch (UnauthorizedAccessException) { }

            return isOk;
        }
    }
}
