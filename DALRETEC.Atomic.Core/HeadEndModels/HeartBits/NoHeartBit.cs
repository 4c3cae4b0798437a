/*
 * Heartbeat handler that never recognises anything; its parse methods throw
 * NotImplementedException.
 */
using DALRETEC.Atomic.Core.CosemApdus;
using Hes.Models.TransportLayers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.HeadEndModels.HeartBits
{
    public class NoHeartBit : IHeartBit
    {
        /// <summary>
        /// A completed false lets the caller process every wrapper as normal traffic.
        /// </summary>
        public Task<bool> recognizeAndSkip(Wrapper wrapper, IConnectionManager conManager)
        {
            return Task.FromResult(false);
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
