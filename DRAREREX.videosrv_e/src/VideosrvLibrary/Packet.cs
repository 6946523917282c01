using System;
using System.IO;
using System.Text;

namespace DRAREREX.VideosrvLibrary
{
    /// <summary>
    /// Вид сообщения: первое поле (int32) каждого пакета
    /// </summary>
    public enum MessageKind
    {
        Download = 1,
        Search = 2,
        Stop = 3,
        Response = 4,
    }

    /// <summary>
    /// Формат пакетов связи с VIDEOSRV: поля подряд, little-endian, строки в UTF-8 дополнены нулями
    /// до длины поля; любой запрос занимает REQUEST_SIZE байт, ответ - Marshal.SizeOf(DataResponse)
    /// </summary>
    public static class Packet
    {
        public const int REQUEST_SIZE = 384;
        public const int ATM_SIZE = 32;
        public const int CODE_SIZE = 16;
        public const int TEXT_SIZE = 256;

        public static byte[] Build(MessageKind kind, int size, Action<BinaryWriter> body)
        {
            var buffer = new byte[size];
            using (var writer = new BinaryWriter(new MemoryStream(buffer)))
            {
                writer.Write((int)kind);
                body(writer);
            }
            return buffer;
        }

        /// <summary>
        /// Читатель полей после вида сообщения; чужой вид - InvalidDataException
        /// </summary>
        public static BinaryReader Open(byte[] data, MessageKind kind)
        {
            if (KindOf(data) != kind)
                throw new InvalidDataException(String.Format("Not a {0} message", kind));
            var reader = new BinaryReader(new MemoryStream(data));
            reader.ReadInt32();
            return reader;
        }

        public static MessageKind KindOf(byte[] data)
        {
            return (MessageKind)(data[0] | data[1] << 8 | data[2] << 16 | data[3] << 24);
        }

        public static void WriteString(BinaryWriter writer, string value, int size)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? String.Empty);
            int length = Math.Min(bytes.Length, size - 1);
            writer.Write(bytes, 0, length);
            writer.Write(new byte[size - length]);
        }

        public static string ReadString(BinaryReader reader, int size)
        {
            byte[] bytes = reader.ReadBytes(size);
            int length = Array.IndexOf(bytes, (byte)0);
            return Encoding.UTF8.GetString(bytes, 0, length < 0 ? bytes.Length : length);
        }
    }
}
