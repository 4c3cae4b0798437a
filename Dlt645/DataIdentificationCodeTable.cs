/*
 * Picks a decoder by data identifier after reversing the bytes and removing their 0x33 offset, and
 * returns the decoded value as text.
 */
using System.Collections.Generic;

namespace Dlt645
{
    public class DataIdentificationCodeTable
    {
        /// <summary>
        /// 解码
        /// </summary>
        public static string decode(string dataIdentification, List<byte> dataBytes)
        {
            // Reverses the caller's list in place, so the caller sees the changed bytes after this
            // call, whichever branch is taken.
            dataBytes.Reverse();

            for (int i = 0; i < dataBytes.Count; i++)
            {
                // Byte subtraction wraps on underflow; for example, 0x45 becomes 0x12.
                dataBytes[i] -= 0x33;
            }

            // Upper-casing lets a lower-case identifier such as "02f00100" match; an identifier
            // that is not listed falls back to the raw string.
            switch (dataIdentification.ToUpper())
            {
                case "04000101":
                    return Date.fillByBytes(dataBytes).ToString();
                case "04000102":
                    return Dlt645.Time.fillByBytes(dataBytes).ToString();
                case "02010100":
                case "02010200":
                case "02010300":
                    return Voltage.fillByBytes(dataBytes).ToString();
                case "02020100":
                case "02020200":
                case "02020300":
                    return Current.fillByBytes(dataBytes).ToString();
                case "02F00100":
                case "02F00200":
                case "02F00300":
                case "02F00400":
                    return InstantaneousFlow.fillByBytes(dataBytes).ToString();
                default:
                    return UnknownObjects.fillByBytes(dataBytes).ToString();

            }
        }
    }
}
