// Stands in for the SocketFrame library's ByteBuffer, only as C_UnityWebRequest uses it: a reader
// over a byte array whose ReadBytes reads one block prefixed by its length (a little-endian int).
// Writing and the other typed reads are left out.
using System.IO;

namespace SocketFrame
{
    public class ByteBuffer
    {
        private readonly BinaryReader _reader;

        public ByteBuffer(byte[] data)
        {
            _reader = new BinaryReader(new MemoryStream(data));
        }

        public byte[] ReadBytes()
        {
            int length = _reader.ReadInt32();
            return _reader.ReadBytes(length);
        }
    }
}
