using System;

namespace DRAREREX.IIDK
{
    /// <summary>
    /// Аргументы события OnMessage коннектора (текстовое сообщение сервера).
    /// </summary>
    public class DrarerexMessageEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Аргументы события OnVideoFrame коннектора (кадр видео).
    /// </summary>
    public class DrarerexVideoFrameEventArgs : EventArgs
    {
    }
}
