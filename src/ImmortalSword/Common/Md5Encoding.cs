/*
 * Hashes a string with MD5 and returns the 16-byte digest as 32 lowercase hex characters. One MD5
 * instance, builder and byte buffer are reused on every call, so one instance should serve one
 * caller at a time.
 */
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;


namespace ImmortalSword.Common
{
    public class Md5Encoding
    {
        private const string Base16Lookup = "0123456789abcdef";

        private readonly MD5 _md5;
        private readonly StringBuilder _builder;
        private readonly byte[] _buffer;

        /// <summary>
        /// bufferSize caps the UTF-8 byte length of content; longer content makes GetBytes throw an
        /// ArgumentException.
        /// </summary>
        public Md5Encoding(int bufferSize)
        {
            _md5 = MD5.Create();
            _builder = new StringBuilder();
            _buffer = new byte[bufferSize];
        }


        private string ToBase16(IReadOnlyList<byte> bytes)
        {
            var length = bytes.Count;
            for (var i = 0; i < length; i++)
            {
                var value = bytes[i];
                // High nibble is written first, so byte 0xA3 becomes "a3".
                var low = value & 0x0F;
                var high = value >> 4;

                _builder.Append(Base16Lookup[high]);
                _builder.Append(Base16Lookup[low]);
            }

            var code = _builder.ToString();
            // Cleared so the next call starts from an empty builder.
            _builder.Clear();
            return code;
        }

        public string EncryptBase16(string content)
        {
            var length = Encoding.UTF8.GetByteCount(content);
            Encoding.UTF8.GetBytes(content, 0, content.Length, _buffer, 0);
            var hashBytes = _md5.ComputeHash(_buffer, 0, length);

            return ToBase16(hashBytes);
        }
    }
}
