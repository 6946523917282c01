using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace DRAREREX.IIDK
{
    /// <summary>
    /// Wraps the GetData2 export of cs.dll, with the string argument passed as ANSI.
    /// </summary>
    public static class DrarerexConnectionString
    {
        private const string MODULES = "modules";

        private const string CONNECTIONSTRINGDLL = "cs.dll";

        //GetData - функция получения строки соединения
        [DllImport(CONNECTIONSTRINGDLL, EntryPoint = "GetData2")]
        private static extern void GetData([MarshalAs(UnmanagedType.LPStr)] string value, StringBuilder str);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool SetDllDirectory(string lpPathName);

        /// <summary>
        /// Runs before the first call into cs.dll, so the search path is set before that DLL loads.
        /// When this assembly sits in bin\modules without its own cs.dll, the parent bin folder is
        /// added to the process-wide native DLL search path.
        /// </summary>
        static DrarerexConnectionString()
        {
            //Путь к текущей сборке
            string path = Assembly.GetAssembly(typeof(DrarerexConnectionString)).Location;

            //Пути к папке сборки
            string curDir = Path.GetDirectoryName(path);

            //Если текущий путь к папке сборки равен папка bin\modules 
            //и нет файла CONNECTIONSTRINGDLL
            if (!File.Exists(Path.Combine(curDir, CONNECTIONSTRINGDLL))
                && curDir.EndsWith(MODULES, StringComparison.InvariantCultureIgnoreCase))
            {
                //Задаем поиск библиотек в папке bin
                SetDllDirectory(Path.GetDirectoryName(curDir));
            }
        }
        /// <summary>
        /// Возвращает расшифрованную строку соединения
        /// </summary>
        /// <param name="value">Строка соединения</param>
        /// <returns>Строка соединения или string.Empty если не удалось расшифровать строку соединения</returns>
        public static string Get(string value)
        {
            try
            {
                // The native side writes into this 10240-character buffer, so the result has to
                // fit in it.
                var str = new StringBuilder(10 * 1024);
                GetData(value, str);
                return str.ToString();
            }
            catch (Exception e)
            {
                // A missing cs.dll or entry point ends up here. The user sees the message and the
                // caller gets an empty string.
                MessageBox.Show(e.Message, e.Source);
            }

            return string.Empty;
        }
    }
}
