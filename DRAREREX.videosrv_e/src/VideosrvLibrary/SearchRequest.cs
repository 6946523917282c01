/*
 * Builds and parses the Search packet that asks VIDEOSRV for captions matching a text within a
 * time range. After the kind come the terminal number, the code, both bounds as ticks and the
 * text, in the same order in both directions.
 */
using System;

namespace DRAREREX.VideosrvLibrary
{
    /// <summary>
    /// Запрос на поиск титров в журнале VIDEOSRV по тексту за промежуток времени
    /// </summary>
    public class SearchRequest
    {
        public string NumbATM { get; set; }
        public string SecureCode { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        public string Text { get; set; }

        public byte[] ToByteArray()
        {
            // The body uses 4 + 32 + 16 + 8 + 8 + 256 = 324 of the 384 bytes, and the rest stay
            // zero. The text is cut to 255 UTF-8 bytes so that its field keeps a terminating zero.
            return Packet.Build(MessageKind.Search, Packet.REQUEST_SIZE, w =>
            {
                Packet.WriteString(w, NumbATM, Packet.ATM_SIZE);
                Packet.WriteString(w, SecureCode, Packet.CODE_SIZE);
                w.Write(DateFrom.Ticks);
                w.Write(DateTo.Ticks);
                Packet.WriteString(w, Text, Packet.TEXT_SIZE);
            });
        }

        public static SearchRequest Parse(byte[] data)
        {
            using (var r = Packet.Open(data, MessageKind.Search))
                return new SearchRequest
                {
                    NumbATM = Packet.ReadString(r, Packet.ATM_SIZE),
                    SecureCode = Packet.ReadString(r, Packet.CODE_SIZE),
                    DateFrom = new DateTime(r.ReadInt64()),
                    DateTo = new DateTime(r.ReadInt64()),
                    Text = Packet.ReadString(r, Packet.TEXT_SIZE)
                };
        }
    }
}
