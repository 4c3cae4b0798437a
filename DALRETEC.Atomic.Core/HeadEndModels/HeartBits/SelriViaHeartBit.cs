/*
 * Recognises one fixed wrapper header as a heartbeat and drops the 12 bytes that follow it.
 */
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.CosemApdus.NonStandardApdus;
using DALRETEC.Atomic.Common;
using Hes.Models.TransportLayers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols;

namespace DALRETEC.Atomic.Core.HeadEndModels.HeartBits
{
    public class SelriViaHeartBit : IHeartBit
    {

        IMeterProtocol meterProtocol;
        public SelriViaHeartBit(IMeterProtocol meterProtocol)
        {
            this.meterProtocol = meterProtocol;
        }

        /// <summary>
        /// All four header conditions must hold; otherwise the method returns false with nothing
        /// read.
        /// </summary>
        public async Task<bool> recognizeAndSkip(Wrapper wrapper, IConnectionManager conManager)
        {
            /*Protocol 26674           Source Port 50           Destination Port 104        */

            if (wrapper.version == 26674 && wrapper.source_wPort == 50 && wrapper.destination_wPort == 104 && (wrapper.length & 0xFF00) == 0xC900)
            {
                // The length test looks only at the high byte: 0xC905 and 0xC9FF both match,
                // 0xC805 does not. The same 12 bytes are read whatever the low byte is.
                await this.meterProtocol.ReadBytesAsync(12);
                return true;
            }
            return false;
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
