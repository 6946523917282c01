using System;
using System.Runtime.InteropServices;

namespace DRAREREX.videosrv_e
{
    /// <summary>
    /// Класс присвоения GUID соответственно статье из MSDN 
    /// </summary>
    public static class GuidHelper
    {
        /// <summary>
        /// Библиотечный метод создания последовательного GUID 
        /// </summary>
        [DllImport("rpcrt4.dll", SetLastError = true)]
        private static extern int UuidCreateSequential(out Guid guid);

        /// <summary>
        /// Создание последовательного GUID 
        /// </summary>
        public static Guid CreateSequentialGUID()
        {
            Guid ret;
            // The return code is ignored, so the result is used even when the call reports a
            // local-only identifier.
            UuidCreateSequential(out ret);
            // Байты в обратном порядке, как требует специфицикация
            byte[] bytes = ret.ToByteArray();
            // Bytes 0–3, 4–5 and 6–7 are each reversed, which swaps the little-endian fields of
            // the Guid layout.
            return new Guid(new[] { bytes[3], bytes[2], bytes[1], bytes[0], bytes[5], 
                                    bytes[4], bytes[7], bytes[6], bytes[8], bytes[9], 
                                    bytes[10], bytes[11], bytes[12], bytes[13], bytes[14], bytes[15]});
        }
    }
}
