using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Contracts;
using static Contracts.ServiceEnums;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Core.Phases;
using DALRETEC.Atomic.Core.Queues.Clients.ClientsRequests;
using static Contracts.Enums;

namespace DALRETEC.Atomic.Core.Services
{
    public partial class BasicServices
    {
        public enum GetSetAction
        {
            Get,
            Set,
            Action,
        }
        /// <summary>
        /// Wraps one reading for one meter in an InternalSync request and returns that reading's result. A
        /// failed result is retried recursively, and each retry uses one less attempt. With
        /// retryAttmep = 2 there are at most three calls in all.
        /// </summary>
        public static async Task<Reading> SingleGetSetAction(Meter meter, Reading reading, GetSetAction getSetAction, int retryAttmep = 0, bool dontRelease = true)
        {
            var readings = new List<Reading>();
            readings.Add(reading);
            var metersReadings = new List<AmeterReadings>();
            metersReadings.Add(new AmeterReadings { Meter = meter, Readings = readings, dontRelease = dontRelease });
            var input = new HeadEndServiceParameter { MetersReadings = metersReadings, RequestType = RequestTypeEnum.InternalSync, };
            Reading res;
            HeadEndServiceParameter output;
            switch (getSetAction)
            {
                case (GetSetAction.Get):
                    output = await GetMetersReadings(input);
                    break;
                case (GetSetAction.Set):
                    output = await SetMetersReadings(input);
                    break;
                case (GetSetAction.Action):
                    output = await ActionMetersReadings(input);
                    break;
                // Not reached for the three defined enum values; only a cast integer outside them
                // gets here.
                default:
                    return null;
            }
            // A fault comes back without readings; its message then goes on the reading as its error.
            if (output.MetersReadings == null)
                ErrorService.SetMeterReadingError(reading, new ReadingQuality(new Error(output.ResponseMessage), SystemIdentifierCode.DALRETEC));
            res = output.MetersReadings?[0].Readings[0] ?? reading;
            if (retryAttmep > 0 && !ResultChecker.SingleCheckSuccess(res))
                return await SingleGetSetAction(meter, reading, getSetAction, --retryAttmep, dontRelease);
            return res;
        }
        /// <summary>
        /// Sends all readings for one meter in a single InternalSync request. After that, each failed
        /// reading is retried on its own through SingleGetSetAction.
        /// </summary>
        public static async Task<List<Reading>> multipleGetSetAction(Meter meter, List<Reading> readings, GetSetAction getSetAction, int retryAttmep = 0, bool dontRelease = true)
        {
            var metersReadings = new List<AmeterReadings>();
            metersReadings.Add(new AmeterReadings { Meter = meter, Readings = readings, dontRelease = dontRelease });
            var input = new HeadEndServiceParameter { MetersReadings = metersReadings, RequestType = RequestTypeEnum.InternalSync, };
            List<Reading> res;
            HeadEndServiceParameter output;
            switch (getSetAction)
            {
                case (GetSetAction.Get):
                    output = await GetMetersReadings(input);
                    break;
                case (GetSetAction.Set):
                    output = await SetMetersReadings(input);
                    break;
                case (GetSetAction.Action):
                    output = await ActionMetersReadings(input);
                    break;
                default:
                    return null;
            }
            // A fault comes back without readings; its message then goes on each reading as its error.
            if (output.MetersReadings == null)
                ErrorService.SetMeterReadingsError(readings, new ReadingQuality(new Error(output.ResponseMessage), SystemIdentifierCode.DALRETEC));
            res = output.MetersReadings?[0].Readings ?? readings;
            // Every reading starts with the same attempt budget. The first retry uses one unit,
            // and SingleGetSetAction spends the rest.
            var retryAttempts = new int[readings.Count];
            for (int i = 0; i < readings.Count; i++)
                retryAttempts[i] = retryAttmep;
            for (int i = 0; i < readings.Count; i++)
            {
                // Relies on the response list having the same order and count as the input
                // readings. A shorter list throws here.
                if (retryAttempts[i] > 0 && !ResultChecker.SingleCheckSuccess(res[i]))
                    res[i] = await SingleGetSetAction(meter, readings[i], getSetAction, --retryAttempts[i], dontRelease);
            }
            return res;
        }
        /// <summary>
        /// Process Get Request Coming from different type of clients
        /// </summary>
        public static async Task<HeadEndServiceParameter> GetMetersReadings(HeadEndServiceParameter inputParam)
        {
            // Any exception, including an unknown RequestType, comes back as a SingleError parameter
            // rather than being thrown. A SingleError has its MetersReadings set to null, so callers
            // that index into the result will fail on it.
            try
            {
                switch (inputParam.RequestType)
                {
                    case RequestTypeEnum.InternalSync:
                        return await InternalSyncGetSetAction(inputParam, MdmBasicRequestType.Get);
                    case RequestTypeEnum.ExternalSync:
                        return await ExternalSyncGetSetAction(inputParam, MdmBasicRequestType.Get);
                    case RequestTypeEnum.InternalAsync:
                        return await InternalAsyncGetSetAction(inputParam, MdmBasicRequestType.Get);
                    case RequestTypeEnum.ExternalAsync:
                        return await ExternalAsyncGetSetAction(inputParam, MdmBasicRequestType.Get);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception ex)
            {
                // ex.Message becomes the fault text that the MDM receives.
                return new HeadEndBasicRequests(inputParam).ReturnSingleMessageToMdm(ex.Message);
            }
        }
        /// <summary>
        /// Process Set Request Coming from different type of clients
        /// </summary>
        public static async Task<HeadEndServiceParameter> SetMetersReadings(HeadEndServiceParameter inputParam)
        {
            try
            {
                switch (inputParam.RequestType)
                {
                    case RequestTypeEnum.InternalSync:
                        return await InternalSyncGetSetAction(inputParam, MdmBasicRequestType.Set);
                    case RequestTypeEnum.ExternalSync:
                        return await ExternalSyncGetSetAction(inputParam, MdmBasicRequestType.Set);
                    case RequestTypeEnum.InternalAsync:
                        return await InternalAsyncGetSetAction(inputParam, MdmBasicRequestType.Set);
                    case RequestTypeEnum.ExternalAsync:
                        return await ExternalAsyncGetSetAction(inputParam, MdmBasicRequestType.Set);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception ex)
            {
                return new HeadEndBasicRequests(inputParam).ReturnSingleMessageToMdm(ex.Message);
            }
        }
        /// <summary>
        /// Process Action Request Coming from different type of clients
        /// </summary>
        public static async Task<HeadEndServiceParameter> ActionMetersReadings(HeadEndServiceParameter inputParam)
        {
            try
            {
                switch (inputParam.RequestType)
                {
                    case RequestTypeEnum.InternalSync:
                        return await InternalSyncGetSetAction(inputParam, MdmBasicRequestType.Action);
                    case RequestTypeEnum.ExternalSync:
                        return await ExternalSyncGetSetAction(inputParam, MdmBasicRequestType.Action);
                    case RequestTypeEnum.InternalAsync:
                        return await InternalAsyncGetSetAction(inputParam, MdmBasicRequestType.Action);
                    case RequestTypeEnum.ExternalAsync:
                        return await ExternalAsyncGetSetAction(inputParam, MdmBasicRequestType.Action);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception ex)
            {
                return new HeadEndBasicRequests(inputParam).ReturnSingleMessageToMdm(ex.Message);
            }
        }

        #region ////////// Internal Sync [from web-service] ///////////
        private static async Task<HeadEndServiceParameter> InternalSyncGetSetAction(HeadEndServiceParameter inputParam, MdmBasicRequestType mdmBasicRequestType)
        {
            foreach (var meterReadings in inputParam.MetersReadings)
            {
                foreach (var reading in meterReadings.Readings)
                {
                    // Overwrites any ReadingId the caller set with a fresh random non-negative
                    // value. Collisions are possible. The shared Random is not thread-safe, so
                    // it is locked.
                    lock (random)
                        reading.ReadingId = (long)random.Next(0, Int32.MaxValue);
                    reading.SetTLV = true;
                }
            }
            // The readings are processed in place, so the same inputParam object carries the
            // results back.
            await new MetersRequestsProcess().getSetActionRequests(inputParam, mdmBasicRequestType);

            inputParam.ResponseType = ResponseTypeEnum.SyncCompleteParameter;
            return inputParam;
        }

        #endregion

        #region ////////// External Sync [from rabbitMq] ///////////

        /// <summary>
        /// Same processing as internal sync, but it writes the reading IDs to separate debug logs
        /// before and after the call. That lets you match started and finished IDs.
        /// </summary>
        private static async Task<HeadEndServiceParameter> ExternalSyncGetSetAction(HeadEndServiceParameter inputParam, MdmBasicRequestType mdmBasicRequestType)
        {
            try
            {

                string sq = String.Format("  readings Count Received = {0} ", inputParam.MetersReadings.Count);
                new DebugFileLogger { logFilePath = "SyncGetsReceivedFromMDM" }.writeEntry(sq);
                string s = String.Format("  ###############readings Count Received = {0} ", inputParam.MetersReadings.Count);
                new DebugFileLogger { logFilePath = "SyncGetsRequestedIDs" }.writeEntry(s);
                StringBuilder sb2 = new StringBuilder();
                foreach (AmeterReadings AmeterReadings in inputParam.MetersReadings)
                {
                    foreach (var item in AmeterReadings.Readings)
                    {
                        sb2.AppendLine(string.Format("  readingId = {0} Started", item.ReadingId));
                    }
                }
                new DebugFileLogger { logFilePath = "SyncGetsRequestedIDsStart" }.writeEntry(sb2.ToString());
                // ReadingIds are not reassigned here, so the IDs supplied by the caller are the
                // ones logged and used.
                await new MetersRequestsProcess().getSetActionRequests(inputParam, mdmBasicRequestType);

                sb2 = new StringBuilder();
                foreach (AmeterReadings AmeterReadings in inputParam.MetersReadings)
                {
                    foreach (var item in AmeterReadings.Readings)
                    {
                        sb2.AppendLine(string.Format("  readingId = {0} Finished", item.ReadingId));
                    }
                }
                new DebugFileLogger { logFilePath = "SyncGetsRequestedIDsFinished" }.writeEntry(sb2.ToString());
                inputParam.ResponseType = ResponseTypeEnum.SyncCompleteParameter;
                return inputParam;


            }
            catch (Exception)
            {
                throw;
            }

        }

        #endregion

        #region ////////// External Async [from rabbitMq] ///////////

        /// <summary>
        /// Returns an AsyncAcknoledge response right away, while processing continues in the background
        /// on the same inputParam.
        /// </summary>
        private static Task<HeadEndServiceParameter> ExternalAsyncGetSetAction(HeadEndServiceParameter inputParam, MdmBasicRequestType mdmBasicRequestType)
        {
            string s = String.Format("  readings Count Received = {0} ", inputParam.MetersReadings.Count);
            new DebugFileLogger { logFilePath = "GetsReceivedFromMDM" }.writeEntry(s);
            string sR = String.Format("  ###############readings Count Received = {0} ", inputParam.MetersReadings.Count);
            new DebugFileLogger { logFilePath = "GetsRequestedIDs" }.writeEntry(sR);
            StringBuilder sb = new StringBuilder();
            foreach (AmeterReadings AmeterReadings in inputParam.MetersReadings)
            {
                foreach (var item in AmeterReadings.Readings)
                {
                    sb.AppendLine(string.Format("  readingId = {0} ", item.ReadingId));
                }
            }
            new DebugFileLogger { logFilePath = "GetsRequestedIDs" }.writeEntry(sb.ToString());
            // Fire-and-forget: the task is not awaited, so a failure is sent back to the master by
            // BackgroundGetSetAction, not to this caller. ConfigureAwait on an unawaited task has
            // no effect.
            Task.Run(() => BackgroundGetSetAction(inputParam, mdmBasicRequestType)).ConfigureAwait(false);
            // This log is written as soon as the background work is scheduled, not when it
            // finishes.
            new DebugFileLogger { logFilePath = "FinitoGetsRequestedIDs" }.writeEntry(sb.ToString());

            return Task.FromResult(new HeadEndBasicRequests(inputParam).ReturnAsyncRegistrationMessageToMdm());
        }

        /// <summary>
        /// The background processing of both async kinds. Each meter's machine reports its own
        /// result, so what throws here comes before any machine ran: every reading then goes to
        /// the master with the message, as a sync request answers with a SingleError.
        /// </summary>
        private static async Task BackgroundGetSetAction(HeadEndServiceParameter inputParam, MdmBasicRequestType mdmBasicRequestType)
        {
            try
            {
                await new MetersRequestsProcess().getSetActionRequests(inputParam, mdmBasicRequestType);
            }
            catch (Exception ex)
            {
                var readings = inputParam.MetersReadings.SelectMany(meterReadings => meterReadings.Readings).ToList();
                readings.ForEach(rd => rd.mdmBasicRequestType = mdmBasicRequestType);
                ErrorService.SetMeterReadingsError(readings, new ReadingQuality(new Error(ex.Message), SystemIdentifierCode.DALRETEC));
                await RabbitMq.Sender.RabbitSender.Senders["ASYNC_BASIC_RESPONSES"][0].Send(readings);
            }
        }

        #endregion

        private static Random random = new Random();
        /// <summary>
        /// Rethrows unchanged. Unlike the reading entry points, hex failures reach the caller as
        /// exceptions.
        /// </summary>
        public static async Task<List<HeadEndHexOutput>> SendReceiveHex(HeadEndHexInput headEndHexInput)
        {
            try
            {
                return await MetersRequestsProcess.ParallelPushHexRequests(headEndHexInput);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }

}
