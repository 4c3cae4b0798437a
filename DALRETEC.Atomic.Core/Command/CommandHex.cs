/*
 * Builds log records of traffic with a meter from hex strings, reading the APDU kind and invoke id
 * from the packet's leading hex characters. toMeterHex uses the other two methods on the packet
 * string only, never on the wrapper. Both parsers turn malformed input into fixed fallback values
 * instead of throwing.
 */
using System;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren;
using static Contracts.Enums;
using DALRETEC.Atomic.Common.Logger.Models;

namespace DALRETEC.Atomic.Core.Command
{
    public class CommandHex
    {
        /// <summary>
        /// Stamps the record with local time at creation. When hexWrapper is empty, the packet hex
        /// is stored alone; otherwise it is stored as "wrapper | packet".
        /// </summary>
        public static MeterHex toMeterHex(string hexWrapper,string hexPacket, bool ClientToServer, string CosemLogicalDevName, string ip)
        {
            try
            {
                return new MeterHex()
                {
                    ClientToServer = ClientToServer,
                    CosemLogicalDeviceName = CosemLogicalDevName,
                    Ip = ip,
                    dateTime = DateTime.Now,
                    ApduType = getApduType(hexPacket),
                    Hex = hexWrapper == string.Empty ? hexPacket : hexWrapper + " | " + hexPacket,
                    InvokeID = getInvokeID(hexPacket)
                };
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static string getApduType(string Hex)
        {
            // An empty packet is reported as a control PDU without parsing.
            if (Hex == string.Empty) return "Control PDU";
            try
            {
                // The first two hex characters are the APDU tag. A string that is too short or not
                // hex lands in the catch and yields "Unknown PDU".
                APDU_TAG apduTag = (APDU_TAG)Convert.ToByte(Hex.Substring(0, 2), 16);
                if (apduTag == APDU_TAG.get_response)
                {
                    // For response tags the next two characters pick the sub-kind name. A byte
                    // outside the enum gives its number as text, not an exception.
                    return ((GetResponse)Convert.ToByte(Hex.Substring(2, 2), 16)).ToString();
                }
                else if (apduTag == APDU_TAG.set_response)
                {
                    return ((SetResponse)Convert.ToByte(Hex.Substring(2, 2), 16)).ToString();
                }
                else if (apduTag == APDU_TAG.action_response)
                {
                    return ((ActionResponse)Convert.ToByte(Hex.Substring(2, 2), 16)).ToString();
                }
                else return apduTag.ToString();
            }
            catch (Exception) { return "Unknown PDU"; }

        }

        /// <summary>
        /// Returns null for empty input or tags other than get, set and action responses.
        /// </summary>
        public static short? getInvokeID(string Hex)
        {
            try
            {
                if (Hex == string.Empty) return null;

                // For a response packet, character 5 is the low nibble of the third byte. For
                // example, a string starting "xx01C3" yields 3.
                if (Convert.ToByte(Hex.Substring(0, 2), 16) == (byte)APDU_TAG.get_response
                    || Convert.ToByte(Hex.Substring(0, 2), 16) == (byte)APDU_TAG.set_response
                    || Convert.ToByte(Hex.Substring(0, 2), 16) == (byte)APDU_TAG.action_response)
                    return Convert.ToInt16(Convert.ToByte(Hex.Substring(5, 1), 16));
                else
                    return null;
            }
            catch (Exception)
            {
                // Any parse failure, such as fewer than six characters, yields 100 rather than
                // null.
                return 100;
            }
        }
    }
}
