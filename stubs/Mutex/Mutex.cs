// Stand-in for the named System.Threading.Mutex of Windows, compiled into videosrv_e off Windows
// only (in place of the framework's: CS0436): Mono's named mutexes are seen only inside one process,
// so a second copy of the program would not see the first. Here the name is a lock file of the
// user's session (under the local application data folder) held with flock(2) while owned.
// Only the members that the programs call.
using System.IO;
using System.Runtime.InteropServices;

namespace System.Threading
{
    public sealed class Mutex : IDisposable
    {
        private const int LOCK_EX = 2, LOCK_NB = 4;
        private readonly string _path;
        private FileStream _file;

        [DllImport("libc", SetLastError = true)]
        private static extern int flock(int fd, int operation);

        public Mutex(bool initiallyOwned, string name)
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "mutex-standin");
            Directory.CreateDirectory(dir);
            _path = Path.Combine(dir, string.Concat(name.Split(Path.GetInvalidFileNameChars())) + ".lock");
            if (initiallyOwned)
                WaitOne(Timeout.Infinite, false);
        }

        /// <summary>Owns the mutex when no other process does, waiting up to the timeout (-1: without limit).</summary>
        public bool WaitOne(int millisecondsTimeout, bool exitContext)
        {
            var waited = Diagnostics.Stopwatch.StartNew();
            while (_file == null)
            {
                var file = new FileStream(_path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                if (flock((int)file.SafeFileHandle.DangerousGetHandle(), LOCK_EX | LOCK_NB) == 0)
                    _file = file;
                else
                {
                    file.Dispose();
                    if (millisecondsTimeout != Timeout.Infinite && waited.ElapsedMilliseconds >= millisecondsTimeout)
                        return false;
                    Thread.Sleep(50);
                }
            }
            return true;
        }

        /// <summary>Closing the file drops the lock; as on Windows, releasing a mutex not owned throws.</summary>
        public void ReleaseMutex()
        {
            if (_file == null)
                throw new ApplicationException("Object synchronization method was called from an unsynchronized block of code.");
            _file.Dispose();
            _file = null;
        }

        public void Dispose()
        {
            if (_file != null)
                ReleaseMutex();
        }
    }
}
