/*
 * Parses BER tag-length-value data into a tree of TlvBer entries. The public ParseTlv overloads
 * accept hex text or raw bytes, reject empty input, and pass the bytes to a private recursive
 * parser that walks the entries one after another. An entry whose tag has the constructed bit set
 * has its value parsed again into Children. Each entry keeps its own copy of its whole encoding
 * together with the offset where the value starts, and Value copies the value bytes out on every
 * read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ParsersAndDecoders
{
    public class TlvBer
    {
        /// <summary>
        /// Count of tag and length bytes at the start of Data, which is where the value begins.
        /// </summary>
        private readonly int _valueOffset;
        /// <summary>
        /// The entry's complete encoding, including the tag and length header, not just the value.
        /// </summary>
        private byte[] Data;

        private TlvBer(int tag, int length, int valueOffset, byte[] data)
        {
            Tag = tag;
            Length = length;
            Data = data;
            Children = new List<TlvBer>();
            _valueOffset = valueOffset;
        }

        /// <summary>
        /// Gets the tag of this Tlv entry.
        /// </summary>
        public int Tag { get; private set; }

        /// <summary>
        /// Gets the length of this tlv entry.
        /// </summary>
        public int Length { get; private set; }

        /// <summary>
        /// Gets the value of this Tlv entry.
        /// </summary>
        public byte[] Value
        {
            get
            {
                // Returns a new copy on each read, so changing the result does not alter the
                // entry.
                byte[] val = new byte[Length];
                Array.Copy(Data, _valueOffset, val, 0, Length);
                return val;
            }
        }

        /// <summary>
        /// Gets a collection of child Tlv entries.
        /// </summary>
        public ICollection<TlvBer> Children { get; set; }

        /// <summary>
        /// Parses the provided hex string into Tlv entries.
        /// </summary>
        /// <param name="tlv">hex string of Tlv data.</param>
        /// <returns>The parsed <see cref="IList{Tlv}"/>.</returns>
        public static IList<TlvBer> ParseTlv(string tlv)
        {
            // Hex text is converted at two characters per byte. An odd-length string makes
            // GetBytes throw when the last Substring runs past the end.
            if (string.IsNullOrWhiteSpace(tlv))
            {
                throw new ArgumentException("tlv");
            }

            return ParseTlv(GetBytes(tlv));
        }

        public static List<TlvBer> ParseTlv(byte[] tlv)
        {
            if (tlv == null || tlv.Length == 0)
            {
                throw new ArgumentException("tlv");
            }

            List<TlvBer> result = new List<TlvBer>();
            ParseTlv(tlv, result);
            return result;
        }

        private static void ParseTlv(byte[] rawTlv, ICollection<TlvBer> result)
        {
            // prev marks the start of the current entry. After each pass, i points just past that
            // entry's value, which becomes the next start. Input that ends partway through an
            // entry makes indexing or Array.Copy throw instead of returning a partial result.
            for (int i = 0, prev = 0; i < rawTlv.Length; prev = i)
            {
                // Bit 0x20 of the first tag byte marks a constructed entry, whose value holds
                // nested entries.
                var isConstructed = (rawTlv[i] & 0x20) != 0;
                // When the low five bits are all set, more tag bytes follow; each has bit 7 set
                // except the last. For example, 9F 02 is a two-byte tag.
                bool multiByteTag = (rawTlv[i] & 0x1f) == 0x1f;
                while (multiByteTag && (rawTlv[++i] & 0x80) != 0) ;
                i++;

                // All tag bytes are combined big-endian, so 9F 02 becomes 0x9F02 and 6F becomes
                // 0x6F.
                int tag = GetInt(rawTlv, prev, i - prev);

                // In the long form, for example 81 C8, the low bits say one length byte follows,
                // and the length is 200. In the short form, the byte itself is the length.
                bool longForm = (rawTlv[i] & 0x80) != 0;
                int len = longForm
                    ? GetInt(rawTlv, i + 1, rawTlv[i] & 0x1f)
                    : rawTlv[i];
                i = longForm ? i + (rawTlv[i] & 0x1f) + 1 : i + 1;

                i += len;

                var value = new byte[i - prev];
                Array.Copy(rawTlv, prev, value, 0, i - prev);
                // Example: 6F 03 84 01 AA gives tag 0x6F, length 3 and a header size of 5 - 3 = 2.
                // Because 0x6F has bit 0x20 set, its value 84 01 AA is parsed into one child with
                // tag 0x84 and value AA.
                TlvBer tlvBer = new TlvBer(tag, len, value.Length - len, value);
                result.Add(tlvBer);
                if (isConstructed)
                {
                    ParseTlv(tlvBer.Value, tlvBer.Children);
                }
            }
        }

        private static string GetHexString(byte[] arr)
        {
            var str = new StringBuilder(arr.Length * 2);
            foreach (var b in arr)
            {
                str.AppendFormat("{0:X2}", b);
            }

            return str.ToString();
        }

        private static byte[] GetBytes(string hexString)
        {
            // Takes the characters at even indexes and parses each pair as base 16, so "0AFF"
            // becomes 0A FF.
            return Enumerable.Range(0, hexString.Length).Where(x => x % 2 == 0)
                .Select(x => Convert.ToByte(hexString.Substring(x, 2), 16)).ToArray();
        }

        private static int GetInt(byte[] data, int offset, int length)
        {
            var ret = 0;
            for (var i = 0; i < length; i++)
            {
                ret = (ret << 8) | data[offset + i];
            }
            return ret;
        }
    }
}
