/*
 * Treats a wrapper header whose length field is 0 as a heartbeat. It logs the header as hex, sends
 * the same bytes back to the meter, then reports the wrapper as skipped.
 */
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.CosemApdus.NonStandardApdus;
using DALRETEC.Atomic.Common;
using Hes.Models.TransportLayers;
using System;
using System.Collections.Generic;
using Contracts;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols;

namespace DALRETEC.Atomic.Core.HeadEndModels.HeartBits
{
    public class PrgHeartBit : IHeartBit
    {

        IMeterProtocol meterProtocol;
        public PrgHeartBit(IMeterProtocol meterProtocol)
        {
            this.meterProtocol = meterProtocol;
        }

        /// <summary>
        /// toByteList is called with the zero length, so the echo is just the header. If the send
        /// throws, the exception propagates instead of true. A non-zero length returns false
        /// without reading or sending anything.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> recognizeAndSkip(Wrapper wrapper, IConnectionManager conManager)
        {
            if (wrapper.length != 0)
            {
                return false;
            }
            else
            {
                List<byte> wr = wrapper.toByteList(wrapper.length);
                string wrStr = Utility.ConvertToHexStringWithout(wr.ToArray());
                meterProtocol.logReceiving(wrStr);
                await meterProtocol.sendBytesAsync(wr);
                return true;
            }
        }

        public APDU read_FirstRegisteration(List<byte> bytes)
        {
            throw new NotImplementedException();
        }

        public APDU read_RepeatingHeartBit(List<byte> bytes)
        {
            throw new NotImplementedException();
        }
    }
}
