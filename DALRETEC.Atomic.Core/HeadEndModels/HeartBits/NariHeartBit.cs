/*
 * Treats a wrapper header with length 1 and neither port equal to 1 as a heartbeat. It consumes
 * that single payload byte through the meter protocol so the next read starts at the following
 * wrapper.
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
    public class NariHeartBit : IHeartBit
    {
        IMeterProtocol meterProtocol;

        public NariHeartBit(IMeterProtocol meterProtocol)
        {
            this.meterProtocol = meterProtocol;
        }
        /// <summary>
        /// Example: length 1 with ports 16 and 1 returns false and leaves the byte unread, while
        /// length 1 with ports 16 and 17 reads one byte and returns true. Any other length returns
        /// false at once.
        /// </summary>
        public async Task<bool> recognizeAndSkip(Wrapper wrapper, IConnectionManager conManager)
        {
            if (wrapper.length != 1)
            {
                return false;
            }
            else
            {
                if (wrapper.destination_wPort != 1 && wrapper.source_wPort != 1)
                {//Narita takes wPort with value 1 never and something went wrong other wise
                    await this.meterProtocol.ReadBytesAsync((int)wrapper.length);
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Parsing is not provided by this handler; both read methods throw
        /// NotImplementedException.
        /// </summary>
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
