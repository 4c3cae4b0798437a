/*
 * Heartbeat handler that never skips wrappers but can parse two heartbeat layouts into their own
 * APDU types; the class also derives from APDU itself.
 */
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.CosemApdus.NonStandardApdus;
using DALRETEC.Atomic.Common;
using Hes.Models.TransportLayers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.HeadEndModels.HeartBits
{
    public class OldHxeHeartBit : APDU, IHeartBit
    {
        public Task<bool> recognizeAndSkip(Wrapper wrapper, IConnectionManager conManager)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Builds an empty OldHxeFirstRegisterationApdu; the bytes argument is not read.
        /// </summary>
        public APDU read_FirstRegisteration(List<byte> bytes)
        {
            try
            {
                OldHxeFirstRegisterationApdu apdu = new OldHxeFirstRegisterationApdu();
                return apdu;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Layout read: byte 0 is the invoke id, bytes 1 to 5 are skipped, then the serial is taken
        /// with popString(0, 12). Any ByteBuffer exception is rethrown unchanged.
        /// </summary>
        public APDU read_RepeatingHeartBit(List<byte> bytes)
        {
            try
            {
                OldHxeRepeatingHeartBitApdu apdu = new OldHxeRepeatingHeartBitApdu();
                ByteBuffer buff = new ByteBuffer(bytes);
                buff.popUInt8();//invoke id
                buff.popBytes(5);
                apdu.serial = buff.popString(0, 12);
                return apdu;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
