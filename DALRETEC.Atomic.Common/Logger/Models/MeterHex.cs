/*
 * Plain in-memory record of one logged frame. MeterHexLogEngine copies each property into the
 * service-side MeterHex and narrows InvokeID to byte.
 */
using System;

namespace DALRETEC.Atomic.Common.Logger.Models
{
    public class MeterHex
    {
        public String CosemLogicalDeviceName { get; set; }
        public String Ip { get; set; }
        public bool ClientToServer { get; set; }
        public String ApduType { get; set; }
        public short? InvokeID { get; set; }
        public String Hex { get; set; }
        public String CipheredHex { get; set; }
        public DateTime dateTime { get; set; }
    }
}
