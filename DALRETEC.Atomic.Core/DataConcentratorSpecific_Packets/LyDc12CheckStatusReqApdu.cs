/*
 * A request with an empty body: toByteList returns an empty list, so everything the request
 * carries sits in its lyDc12DirectToMeterWrapper property.
 */
using DALRETEC.Atomic.Core.CosemApdus;
using System.Collections.Generic;

namespace DALRETEC.Atomic.Core.DataConcentratorSpecific_Packets
{
    public class LyDc12CheckStatusReqApdu : APDU
    {
        public LyDc12DirectToMeterWrapper lyDc12DirectToMeterWrapper { set; get; }
        public override List<byte> toByteList()
        {
            return new List<byte>();
        }
        public LyDc12CheckStatusReqApdu() : base()
        {
        }

    }
}
