/*
 * Contract for a connector that raises events for connect, disconnect, text messages and video
 * frames, plus a listener interface whose methods match those event signatures.
 */
using System;
using System.Windows.Forms;

namespace DRAREREX.IIDK
{
    public interface IIntellectConnector
    {
        event EventHandler<EventArgs> OnConnected;
        event EventHandler<EventArgs> OnDisconnected;
        event EventHandler<DrarerexMessageEventArgs> OnMessage;
        event EventHandler<DrarerexVideoFrameEventArgs> OnVideoFrame;

        int Connect(string ip, int port, string id);
        void AsyncConnect(string ip, int port, string id);
        void AsyncConnectUnique(string ip, int port);
        int Send(String message);
        int DoReact(String message);
        int Disconnect();
        bool IsConnected();

        bool ReceiveBitmap { get; set; }
    }

    public interface IIntellectConnectorEvent
    {
        /// <summary>
        /// Each method has the matching event's handler signature, so an implementer can subscribe
        /// them directly.
        /// </summary>
        void OnConnected(object sender, EventArgs args);
        void OnDisconnected(object sender, EventArgs args);
        void OnMessage(object sender, DrarerexMessageEventArgs args);
        void OnVideoFrame(object sender, DrarerexVideoFrameEventArgs args);
    }
}
