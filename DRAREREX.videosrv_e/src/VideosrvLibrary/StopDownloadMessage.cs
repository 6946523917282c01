/*
 * Packs the terminal number, the code and the wait time into a Stop packet and reads them back.
 * The properties are set only through the constructor, so a parsed message is built the same way
 * as an outgoing one.
 */
namespace DRAREREX.VideosrvLibrary
{
    /// <summary>
    /// Остановка исполняемого для терминала запроса; waitSeconds - сколько клиент ждёт ответа (0 - не ждёт)
    /// </summary>
    public class StopDownloadMessage
    {
        public string NumbATM { get; private set; }
        public string SecureCode { get; private set; }
        public int WaitSeconds { get; private set; }

        public StopDownloadMessage(string numbAtm, string secureCode, int waitSeconds)
        {
            NumbATM = numbAtm;
            SecureCode = secureCode;
            WaitSeconds = waitSeconds;
        }

        public byte[] ToByteArray()
        {
            // The body uses 4 + 32 + 16 + 4 = 56 of the 384 bytes, and the remainder stays zero.
            return Packet.Build(MessageKind.Stop, Packet.REQUEST_SIZE, w =>
            {
                Packet.WriteString(w, NumbATM, Packet.ATM_SIZE);
                Packet.WriteString(w, SecureCode, Packet.CODE_SIZE);
                w.Write(WaitSeconds);
            });
        }

        public static StopDownloadMessage Parse(byte[] data)
        {
            // C# evaluates arguments left to right, so these reads follow the order in which
            // ToByteArray writes the fields.
            using (var r = Packet.Open(data, MessageKind.Stop))
                return new StopDownloadMessage(Packet.ReadString(r, Packet.ATM_SIZE), Packet.ReadString(r, Packet.CODE_SIZE), r.ReadInt32());
        }
    }
}
