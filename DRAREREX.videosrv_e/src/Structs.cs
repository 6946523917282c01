/*
 * Shared value types for the client: a message-copy payload struct, screen placement values and
 * enums for task status, task type and the stages of a temporary download file.
 */
using System;

namespace DRAREREX.videosrv_e
{
    /// <summary>
    /// Fields follow the Win32 COPYDATASTRUCT layout: an integer tag, a byte count and a pointer to
    /// the data.
    /// </summary>
    public struct CopyDataStruct
    {
        public IntPtr dwData;
        public int cbData;
        public IntPtr lpData;
    }

    public enum DownloadTempFileType
    {
        Loading = 0,
        Unpacking = 1,
        Wait = 2,
        Start = 3,
    }

    public struct MonitorOptions
    {
        public int Left;
        public int Top;
        public int Width;
        public int Height;
    }

    public enum Position
    {
        posLeft,
        posTop,
        posWidth,
        posHeight,
    }

    public enum TaskStatus
    {
        New = 100,
        Paused = 1,
        Done = 2,
        FatalError = 3,
        Loading = 4,
        Queued = 5,
        NetworkError = 6,
        Breaked = 7,
        Pausing = 8,
        Requesting = 9,
        /// <summary>
        /// From here on the names are aliases of earlier values, so Created equals Requesting (9)
        /// and compares equal to it.
        /// </summary>
        Created = Requesting,
        Unknown = FatalError,
        Stopping = Pausing,
        Waiting = Queued,
        FinancialWait = 10,
        Downloading = Loading,
        Completed = Done,
        NotCompleted = Breaked,
    }

    public enum TaskType
    {
        Unknown = 0,
        Video = 1,
        Frames = 2,
    }
}
