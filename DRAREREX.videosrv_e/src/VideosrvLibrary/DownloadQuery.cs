/*
 * Describes a request to fetch either a video fragment or a series of frames from a terminal
 * camera. It converts the request to and from a Download packet of Packet.REQUEST_SIZE bytes.
 * ToByteArray and Parse walk the same fields in the same order, so a field added to one must go in
 * at the same position in the other.
 */
using System;

namespace DRAREREX.VideosrvLibrary
{
    /// <summary>
    /// Вид истребования; значения совпадают с TaskType (Video, Frames) задачи
    /// </summary>
    public enum DownloadQueryType
    {
        Request = 1,
        Frame = 2,
    }

    /// <summary>
    /// Запрос на истребование видеофрагмента (Request) либо кадров (Frame) с камеры терминала
    /// </summary>
    public class DownloadQuery
    {
        public DownloadQueryType Type { get; set; }
        public string NumbATM { get; set; }
        public int CamId { get; set; }
        public int CameraNum { get; set; }
        public DateTime CameraTime { get; set; }
        /// <summary>
        /// Длительность видеофрагмента, с
        /// </summary>
        public int Length { get; set; }
        public int FramesCount { get; set; }
        /// <summary>
        /// Промежуток между кадрами, мс
        /// </summary>
        public int FramesDistance { get; set; }
        public string SecureCode { get; set; }

        public byte[] ToByteArray()
        {
            // The body uses 84 of the 384 bytes (4 + 4 + 32 + 4 + 4 + 8 + 4 + 4 + 4 + 16), and the
            // rest stay zero. The terminal number is cut to 31 UTF-8 bytes and the code to 15,
            // since each field keeps a terminating zero.
            return Packet.Build(MessageKind.Download, Packet.REQUEST_SIZE, w =>
            {
                w.Write((int)Type);
                Packet.WriteString(w, NumbATM, Packet.ATM_SIZE);
                w.Write(CamId);
                w.Write(CameraNum);
                // Only the ticks are sent, so DateTime.Kind is lost: Parse returns the same clock
                // value with Kind Unspecified.
                w.Write(CameraTime.Ticks);
                w.Write(Length);
                w.Write(FramesCount);
                w.Write(FramesDistance);
                Packet.WriteString(w, SecureCode, Packet.CODE_SIZE);
            });
        }

        public static DownloadQuery Parse(byte[] data)
        {
            using (var r = Packet.Open(data, MessageKind.Download))
                return new DownloadQuery
                {
                    Type = (DownloadQueryType)r.ReadInt32(),
                    NumbATM = Packet.ReadString(r, Packet.ATM_SIZE),
                    CamId = r.ReadInt32(),
                    CameraNum = r.ReadInt32(),
                    CameraTime = new DateTime(r.ReadInt64()),
                    Length = r.ReadInt32(),
                    FramesCount = r.ReadInt32(),
                    FramesDistance = r.ReadInt32(),
                    SecureCode = Packet.ReadString(r, Packet.CODE_SIZE)
                };
        }

        public override string ToString()
        {
            return String.Format("{0} ATM={1} CamId={2} CameraNum={3} Time={4:dd.MM.yyyy HH:mm:ss.fff} Length={5} Frames={6}x{7}ms",
                Type, NumbATM, CamId, CameraNum, CameraTime, Length, FramesCount, FramesDistance);
        }
    }
}
