/*
 * Reads the base software's install folder and language from the 32-bit registry view once, on the
 * first Get. It caches the language folder path built from them, so later registry changes are not
 * seen while the program runs.
 */
using System.IO;
using Microsoft.Win32;
using DRAREREX.Misc;

namespace DRAREREX.AppSetting
{
    /// <summary>
    /// Настройки базового ПО (Intellect) из ключа HKLM\SOFTWARE\DRAREREX\Intellect: папка установки (InstallPath)
    /// и текущий язык (Language).
    /// </summary>
    public class IntellectSetting
    {
        public const string REGISTRY_PATH_INTELLECT = @"SOFTWARE\DRAREREX\Intellect";
        public const string INSTALL_PATH_KEY = @"InstallPath";
        public const string LANGUAGE_KEY = @"Language";
        public const string LANGUAGES_FOLDER = @"Languages";

        private static IntellectSetting _instance;

        public static IntellectSetting Get()
        {
            return _instance ?? (_instance = new IntellectSetting());
        }

        private IntellectSetting()
        {
            // A missing value gives an empty string because isNullIfNotExists is false, so
            // Path.Combine never receives null. With no language, the path stops at the Languages
            // folder; with no install path, it is the relative path Languages.
            string installPath = DRAREREXRegInfo.GetValueUsingFullPath(REGISTRY_PATH_INTELLECT, INSTALL_PATH_KEY, string.Empty, false, RegistryView.Registry32);
            string language = DRAREREXRegInfo.GetValueUsingFullPath(REGISTRY_PATH_INTELLECT, LANGUAGE_KEY, string.Empty, false, RegistryView.Registry32);
            CurrentLocalizationPath = Path.Combine(Path.Combine(installPath, LANGUAGES_FOLDER), language);
        }

        /// <summary>
        /// Папка текущего языка: InstallPath\Languages\Language.
        /// </summary>
        public string CurrentLocalizationPath { get; private set; }
    }
}
