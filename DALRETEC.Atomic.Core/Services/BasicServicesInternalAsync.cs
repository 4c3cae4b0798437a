using System;
using System.Threading.Tasks;
using Contracts;
using DALRETEC.Atomic.Core.Phases;
using DALRETEC.Atomic.Core.Queues.Clients.ClientsRequests;
using static Contracts.Enums;

namespace DALRETEC.Atomic.Core.Services
{
    public partial class BasicServices
    {
        #region ////////// Internal Async [from web-service] ///////////

        /// <summary>
        /// Gives every reading a fresh id as internal sync does, starts the processing in the
        /// background and answers at once with an AsyncAcknoledge that carries those ids. The
        /// results reach the master later through the async path of the state machines.
        /// </summary>
        private static Task<HeadEndServiceParameter> InternalAsyncGetSetAction(HeadEndServiceParameter inputParam, MdmBasicRequestType mdmBasicRequestType)
        {
            foreach (var meterReadings in inputParam.MetersReadings)
            {
                foreach (var reading in meterReadings.Readings)
                {
                    lock (random)
                        reading.ReadingId = (long)random.Next(0, Int32.MaxValue);
                    reading.SetTLV = true;
                }
            }
            // Fire-and-forget, as in external async: a failure is sent back to the master by
            // BackgroundGetSetAction, not to this caller.
            Task.Run(() => BackgroundGetSetAction(inputParam, mdmBasicRequestType));

            return Task.FromResult(new HeadEndBasicRequests(inputParam).ReturnAsyncRegistrationMessageToMdm());
        }

        #endregion
    }
}
