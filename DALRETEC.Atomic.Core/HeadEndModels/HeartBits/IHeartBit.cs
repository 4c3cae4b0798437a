/*
 * Contract for handling heartbeat frames. recognizeAndSkip checks a wrapper against a connection
 * manager and yields a bool, and two further methods parse first-registration and repeating frames
 * from raw bytes into APDUs.
 */
using Contracts;
using DALRETEC.Atomic.Core.CosemApdus;

using Hes.Models.TransportLayers;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.HeadEndModels.HeartBits
{
    public interface IHeartBit
    {
        Task<bool> recognizeAndSkip(Wrapper wrapper, IConnectionManager conManager);
        APDU read_FirstRegisteration(List<byte> bytes);
        APDU read_RepeatingHeartBit(List<byte> bytes);
    }
}
