/*
 * Masks bytes by XORing each one with an entry from two 256-entry tables built in the constructor
 * from fixed seeds. Byte i uses table1[i mod 256] and table2[(i / 256) mod 256]. Because XOR
 * undoes itself, Decrypt applies the same pass to restore the text. Encrypt works on a fresh UTF-8
 * array, while Decrypt overwrites the array it is given.
 */
using System;
using System.Text;


namespace ImmortalSword.Common
{
    public class NetworkEncrypt
    {
        private readonly byte[] _encrypt1;
        private readonly byte[] _encrypt2;

        public NetworkEncrypt()
        {
            _encrypt1 = new byte[256];
            _encrypt2 = new byte[256];

            Byte sup = 41;
            for (int i = 0; i < 256; i++)
            {
                _encrypt1[i] = sup;
                // Each entry is derived from the previous one by a fixed byte recurrence, so both
                // tables are identical in every instance.
                sup = (byte)((24 + (15 * sup % 256) * sup + 7 * sup) % 256);
            }

            sup = 8;
            for (int i = 0; i < 256; i++)
            {
                _encrypt2[i] = sup;
                sup = (byte)(((11 + 7 * sup) * sup + 90) & 255);
            }
        }

        public byte[] Encrypt(string content)
        {
            var bytes = Encoding.UTF8.GetBytes(content);
            var len = bytes.Length;

            int index1 = 0;
            int index2 = 0;

            for (int i = 0; i < len; i++)
            {
                var value = bytes[i] ^ _encrypt1[index1] ^ _encrypt2[index2];
                bytes[i] = (byte)value;

                // index1 advances on every byte and wraps at 256, and each wrap advances index2;
                // the pair of indexes repeats only after 65536 bytes.
                index1++;
                if (index1 >= 256)
                {
                    index1 = 0;
                    index2++;

                    if (index2 >= 256)
                    {
                        index2 = 0;
                    }
                }
            }

            return bytes;
        }


        public string Decrypt(byte[] data)
        {
            int index1 = 0;
            int index2 = 0;

            int length = data.Length;
            for (int j = 0; j < length; j++)
            {
                int value = data[j] ^ _encrypt1[index1] ^ _encrypt2[index2];
                // Written back into data, so the caller's array holds the unmasked bytes
                // afterwards.
                data[j] = (byte)value;

                index1++;
                if (index1 >= 256)
                {
                    index1 = 0;
                    index2++;
                    if (index2 >= 256)
                    {
                        index2 = 0;
                    }
                }
            }

            return Encoding.UTF8.GetString(data);
        }
    }
}
