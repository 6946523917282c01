using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using log4net;

namespace DRAREREX.videosrv_e
{
    /// <summary>
    /// A blocking TCP client that connects in its constructor. Failure there surfaces as
    /// VideosrvLinkException.
    /// </summary>
    class SocketClient : IDisposable
    {
        private Socket _socket;
        private readonly IPEndPoint _endPoint;

        private static readonly ILog _log = LogManager.GetLogger(typeof(SocketClient));

        public SocketClient(IPEndPoint endPoint)
        {
            _endPoint = endPoint;
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            _socket.Blocking = true;
            _log.Debug("Created");
            try
            {
                connect();
            }
            catch
            {
                // The caller gets no client to dispose, so the socket is closed here.
                _socket.Close();
                throw;
            }
        }

        public void Dispose()
        {
            disconnect();
        }

        public void SendMessage(byte[] message)
        {
            _log.Debug("Attempt to send message, length: " + message.Length);
            // Connects again on demand if the link is found down before a send.
            if (!_socket.Connected) reconnect();
            write(message, 0, message.Length);
            _log.Debug(String.Format("Sent message:\n{0}", Stuff.HexDump(message, 16)));
        }

        public byte[] ReceiveMessage(int maxSize)
        {
            var message = new byte[maxSize];
            if (!_socket.Connected) reconnect();

            int len = read(message);

            // Zero bytes means the peer closed the connection or the receive timed out (see read).
            // Callers get null; a message cut short comes back at the length read.
            if (len <= 0)
                return null;
            Array.Resize(ref message, len);
            return message;
        }

        /// <summary>
        /// The timeout stays set on the socket for all later receives as well.
        /// </summary>
        public byte[] ReceiveMessage(int maxSize, int timeOut)
        {
            _socket.ReceiveTimeout = timeOut;
            return ReceiveMessage(maxSize);
        }

        private void connect()
        {
            try
            {
                _socket.Connect(_endPoint);
                _log.Debug(String.Format("Connected {0}:{1}", _endPoint.Address, _endPoint.Port));
            }
            catch (Exception ex)
            {
                _log.Error(String.Format("Can't connect to {0}:{1}", _endPoint.Address, _endPoint.Port), ex);
                throw new VideosrvLinkException(DRAREREX.videosrv_e.Properties.Resources.MES_CANT_CONNECT_VIDEOSRV, ex, _endPoint);
            }
        }

        /// <summary>
        /// A socket that was connected once cannot connect again, so a new one takes its place with
        /// the receive timeout of the old one.
        /// </summary>
        private void reconnect()
        {
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.Blocking = true;
            socket.ReceiveTimeout = _socket.ReceiveTimeout;
            _socket.Close();
            _socket = socket;
            connect();
        }

        private void disconnect()
        {
            try
            {
                // A link closed by an earlier Dispose has nothing to shut down; one the peer dropped
                // may refuse it.
                if (_socket.Connected) _socket.Shutdown(SocketShutdown.Both);
            }
            catch (SocketException)
            {
            }
            finally
            {
                _socket.Close();
                _log.Debug(String.Format("Disconnected {0}:{1}", _endPoint.Address, _endPoint.Port));
            }
        }

        private void write(byte[] buffer, int offset, int size)
        {
            int bytesWritten = 0;

            // Send may take only part of the buffer, so the loop advances the offset until every
            // byte is written.
            while (bytesWritten < size)
            {
                try
                {
                    bytesWritten += _socket.Send(buffer, offset + bytesWritten, size - bytesWritten, 0);
                }
                catch (System.Net.Sockets.SocketException e) when (e.ErrorCode == 10035 || e.ErrorCode == 997 || e.ErrorCode == 10055)
                {
                    // Non-fatal, retry.
                    Thread.Sleep(30);
                }
                catch (Exception ex)
                {
                    _log.Error("Can't send data to socket", ex);
                    throw new VideosrvLinkException(DRAREREX.videosrv_e.Properties.Resources.MES_CANT_SEND_VIDEOSRV, ex, _endPoint);
                }
            }
        }

        // returns actual number of bytes read, zero means failure
        private int read(byte[] buffer)
        {
            int bytesRead = 0;

            try
            {
                // A single Receive call can return fewer bytes than the buffer length, so the loop
                // reads on until the buffer is full or the peer closes the connection.
                int len;
                while (bytesRead < buffer.Length && (len = _socket.Receive(buffer, bytesRead, buffer.Length - bytesRead, 0)) > 0)
                    bytesRead += len;
                return bytesRead;
            }
            catch (Exception ex)
            { // Fail.
                var soex = ex as SocketException;
                // 10060 is the Winsock receive timeout (Mono reports 10035). It gives the bytes read so
                // far instead of an exception.
                if (soex != null && (soex.ErrorCode == 10060 || soex.ErrorCode == 10035)) return bytesRead;
                _log.Error("Can't read data from socket", ex);
                throw new VideosrvLinkException(DRAREREX.videosrv_e.Properties.Resources.MES_CANT_RECEIVE_VIDEOSRV, ex, _endPoint);
            }
        }
    }
}
