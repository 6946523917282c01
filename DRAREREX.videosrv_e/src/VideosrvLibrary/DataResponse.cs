/*
 * Carries VIDEOSRV's reply as one fixed-size packet. ToByteArray writes the Response kind, the
 * result code, the camera number and the text through Packet. Parse checks the kind and reads the
 * fields back in the same order.
 */
using System;
using System.Runtime.InteropServices;

namespace DRAREREX.VideosrvLibrary
{
    /// <summary>
    /// Ответ VIDEOSRV постоянного размера (Marshal.SizeOf): вид, код результата, камера (либо
    /// принятый объём при загрузке), текст
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DataResponse
    {
        /// <summary>
        /// The constructor sets this to Response. ToByteArray writes the kind from MessageKind, not
        /// from this field, so a default struct with Kind 0 still goes out as a Response.
        /// </summary>
        public int Kind;
        public int RespCode;
        public int CamId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Packet.TEXT_SIZE)]
        public string ErrorMsg;

        public DataResponse(int respCode, int camId, string errorMsg)
        {
            Kind = (int)MessageKind.Response;
            RespCode = respCode;
            CamId = camId;
            ErrorMsg = errorMsg;
        }

        public static DataResponse Parse(byte[] data)
        {
            using (var reader = Packet.Open(data, MessageKind.Response))
                return new DataResponse(reader.ReadInt32(), reader.ReadInt32(), Packet.ReadString(reader, Packet.TEXT_SIZE));
        }

        public byte[] ToByteArray()
        {
            // A lambda in a struct's instance method cannot capture this, so the lambda reads the
            // fields from a copy.
            var self = this;
            // SizeOf gives 3 × 4 bytes of ints plus 256 one-byte ANSI chars = 268 bytes. The body
            // fills exactly that: the 4-byte kind, two ints and the 256-byte text.
            return Packet.Build(MessageKind.Response, Marshal.SizeOf(typeof(DataResponse)), w =>
            {
                w.Write(self.RespCode);
                w.Write(self.CamId);
                Packet.WriteString(w, self.ErrorMsg, Packet.TEXT_SIZE);
            });
        }

        public override string ToString()
        {
            return String.Format("RespCode={0} CamId={1} ErrorMsg={2}", RespCode, CamId, ErrorMsg);
        }
    }
}
