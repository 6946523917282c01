using System;
using System.Collections.Generic;
using EntityModelCodeGenerator;

namespace DRAREREX.videosrv_e
{
    /// <summary>
    /// Набор методов упрощения работы с заявкой на загрузку
    /// </summary>
    public static class DownloadTaskHelper
    {
        /// <summary>
        /// Шаблон пути к файлу для загрузки
        /// </summary>
        private const string DOWNLOAD_FILENAME_PATTERN = "{0}\\{1}_{2}_{3:ddMMyy}_{4:hhmmssfff}";

        /// <summary>
        /// Расширение файла для загрузки
        /// </summary>
        private const string DOWNLOAD_FILENAME_EXT = ".tmp";

        /// <summary>
        /// расширение загруженных временных файлов при запросе на видео
        /// </summary>
        private const string TEMP_LOADED_FILE_EXTENSION_VIDEO = ".avi";

        /// <summary>
        /// расширение загруженных временных файлов при запросе на покадровое видео
        /// </summary>
        private const string TEMP_LOADED_FILE_EXTENSION_FRAMES = ".jpeg";

        /// <summary>
        /// шаблон пути к файлу физической загрузки до окончательного сохранения
        /// </summary>
        private const string BREAK_FILENAME_PATTERN = "{0}\\{1}";

        /// <summary>
        /// расширение файла для установления факта ожидания новой финадресации
        /// </summary>
        private const string TEMP_FILE_FINANCIAL_WAIT_EXT = ".wait";

        /// <summary>
        /// расширение файла для установления факта ожидания первого признака транзакции
        /// </summary>
        private const string TEMP_FILE_FINANCIAL_START_EXT = ".start";

        /// <summary>
        /// Расширение записи AVI
        /// </summary>
        public const string DEST_FILE_VIDEO_EXTENSION = ".avi";

        /// <summary>
        /// Шаблон пути к файлу записи AVI
        /// </summary>
        public const string DEST_PATH_VIDEO_PATTERN = "{0}\\AVI_REQ\\{1}\\{2:MM}_{2:yyyy}\\{3}_{4}_{2:ddMMyy}_{5:hhmmssfff}";

        /// <summary>
        /// Шаблон пути к файлу кадров
        /// </summary>
        public const string DEST_PATH_FRAMES_PATTERN = "{0}\\{1}\\{2}\\{3:MM}_{3:yyyy}";

        /// <summary>
        /// Шаблон имени к файлу кадра
        /// </summary>
        public const string DEST_FILENAME_FRAMES = "{0}_{1}_{2:ddMMyy}_{3:hhmmssfff}.jpg";

        /// <summary>
        /// Сабдиректория не филтрованного контента
        /// </summary>
        private const string DEST_PATH_FRAMES_SIMPLE = "OTHER";

        /// <summary>
        /// Сабдиректория контента по сработке охранных извещателей
        /// </summary>
        private const string DEST_PATH_FRAMES_TITLES_ALARM = "ALARM";

        /// <summary>
        /// Сабдиректория контента по транзакциям
        /// </summary>
        private const string DEST_PATH_FRAMES_TITLES_TRANSACTION = "OPER";

        /// <summary>
        /// Возвратить строку пути к файлу для загрузки
        /// </summary>
        /// <param name="task">заявка</param>
        /// <param name="fileType">тип временного файла</param>
        public static string GetFilename(DlTasks task, DownloadTempFileType fileType)
        {
            // The extension depends on the purpose of the temporary file. An Unpacking file whose
            // task type is neither Video nor Frames gets no extension.
            string ext = string.Empty;
            switch (fileType)
            {
                case DownloadTempFileType.Loading:
                    ext = DOWNLOAD_FILENAME_EXT;
                    break;
                case DownloadTempFileType.Unpacking:
                    switch (task.Type)
                    {
                        case (int)TaskType.Video:
                            ext = TEMP_LOADED_FILE_EXTENSION_VIDEO;
                            break;
                        case (int)TaskType.Frames:
                            ext = TEMP_LOADED_FILE_EXTENSION_FRAMES;
                            break;
                    }
                    break;
                case DownloadTempFileType.Wait:
                    ext = TEMP_FILE_FINANCIAL_WAIT_EXT;
                    break;
                case DownloadTempFileType.Start:
                    ext = TEMP_FILE_FINANCIAL_START_EXT;
                    break;
                default:
                    ext = string.Empty; 
                    break; 
            }
            // Wait and Start marker files are named by AtmID alone, so there is one file per ATM.
            // Calling again for the same ATM returns the same path.
            if (fileType == DownloadTempFileType.Start || fileType == DownloadTempFileType.Wait)
                // для признаков работы адаптера финансовых ситуаций
                return string.Format(BREAK_FILENAME_PATTERN, AppSettings.Instance.VHostLoadingPath, task.AtmID) + ext;
            else
                return string.Format(DOWNLOAD_FILENAME_PATTERN, new object[] {
                    AppSettings.Instance.VHostLoadingPath, task.AtmID, task.CameraID, task.CameraTime.Date,
                    task.CameraTime.TimeOfDay
                }) + ext; 
        }

        /// <summary>
        /// Расчитать список создаваемых файлов в случае необходимости покадрового вырезания видео
        /// </summary>
        /// <param name="task">заявка</param>
        public static IEnumerable<string> GetFramesFilenames(DlTasks task)
        {
            // The result is empty for any task that is not a frames task and when
            // FramesCount is 0.
            var ret = new List<string>();
            if (task.Type == (int)TaskType.Frames)
            {
                for (int i = 0; i < task.FramesCount; i++)
                {
                    // The offset of frame i is FramesDistance*i milliseconds, and a null distance
                    // gives 0. Example: a distance of 200 makes frame 3 at +600 ms. If the offset
                    // passes midnight, TimeOfDay.Add goes past 24h and hh then wraps.
                    var frameOffset =
                        new TimeSpan(0, 0, 0, 0, task.FramesDistance.GetValueOrDefault() * i);
                    var filename =
                    string.Format(DEST_FILENAME_FRAMES, task.AtmID.Trim(), task.CameraID, task.CameraTime.Date, task.CameraTime.TimeOfDay.Add(frameOffset));
                    ret.Add(filename);
                }
            }
            return ret;
        }

        /// <summary>
        /// Поддиректории для сохранения кадров (порядок в списке не менять!)
        /// </summary>
        public readonly static List<string> FramesDestinationSubfolders = new List<string>()
        {
            DEST_PATH_FRAMES_SIMPLE, DEST_PATH_FRAMES_TITLES_TRANSACTION
        };

    }
}
