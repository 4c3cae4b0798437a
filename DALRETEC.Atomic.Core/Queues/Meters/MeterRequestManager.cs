/*
 * Keeps one process-wide store of meter requests and answers queries about it: which request a
 * meter should send next, which turn number to assign, and which requests or readings are
 * finished. Every method that touches MeterRequests locks the list object itself and queries a
 * ToList copy taken inside that lock. A request moves through three states: waiting (no request or
 * response time), busy (request time set, no response time), and complete (response time set, or
 * FailedToBuild). ReturnRequestToQueue moves a busy request back to waiting after a delay.
 */
using DALRETEC.Atomic.Core.HeadEndModels;
using DALRETEC.Atomic.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Contracts;

namespace DALRETEC.Atomic.Core.Queues.Meters
{
    /// <summary>
    /// All Meters Request bags for Concentrators
    /// </summary>
    public sealed class MeterRequestManager
    {
        /// <summary>
        /// Created by the static initializer, so Instance is never null and both lists exist before
        /// first use.
        /// </summary>
        private static volatile MeterRequestManager _instance = new MeterRequestManager();

        private MeterRequestManager()
        {
            MeterRequests = new List<MeterRequest>();
            AsyncCompeletedMeterRequests = new List<MeterRequest>();
        }
        public static MeterRequestManager Instance { get { return _instance; } }
        private static readonly object SyncRoot = new Object();
        private volatile List<MeterRequest> _meterRequests;
        private volatile List<MeterRequest> _asyncCompeletedMeterRequests;

        public List<MeterRequest> MeterRequests
        {
            get
            {
                return _meterRequests;
            }
            set
            {
                _meterRequests = value;
            }
        }
        public List<MeterRequest> AsyncCompeletedMeterRequests
        {
            get
            {
                return _asyncCompeletedMeterRequests;
            }
            set
            {
                _asyncCompeletedMeterRequests = value;
            }
        }
        /// <summary>
        /// Push [MeterRequest-type Object] to queue
        /// </summary>
        /// <param name="record">Input Object</param>
        /// <returns>boolean-true is pushed correctly</returns>
        public bool PushRequest(MeterRequest record)
        {
            try
            {
                // The lock target is the current list instance, and every method here locks that
                // same object.
                lock (Instance.MeterRequests)
                {
                    MeterRequests.Add(record);
                }
                return true;
            }
            catch
            {
                throw new Exception("Cannot Add Request Record To 'Meter Queue' ");
            }
        }
        /// <summary>
        /// Find [MeterRequest-type Object] by Id
        /// </summary>
        /// <param name="id">Input Object's GUID</param>
        /// <returns>[MeterRequest-type Object]</returns>
        public MeterRequest GetById(Guid id)
        {
            lock (Instance.MeterRequests)
            {
                return this.MeterRequests.ToList().FirstOrDefault(p => p.Id == id);
            }
        }
        /// <summary>
        /// Find [MeterRequest-type Object] by meter name
        /// </summary>
        /// <param name="metername">Unique Meter Name</param>
        /// <returns>[MeterRequest-type Object]</returns>
        public MeterRequest GetByMeterName(string metername)
        {
            lock (Instance.MeterRequests)
            {
                return this.MeterRequests.ToList().FirstOrDefault(p => p.MeterName == metername);
            }
        }
        /// <summary>
        /// Generate the next turnId to the meter
        /// </summary>
        /// <param name="metername">Unique Meter Name</param>
        /// <returns>[int]-The Turn Id</returns>
        public int GenerateNextTurnId(string metername)
        {
            lock (Instance.MeterRequests)
            {
                // Returns 1 while no request for this meter has a Response. Otherwise it returns
                // the highest TurnId across all meters plus one. Example: meter A has a request
                // with a Response, and meter B holds TurnId 7, so A gets 8.
                return !this.MeterRequests.ToList().Any(p => p.MeterName == metername && p.Response != null) ? 1 : ((this.MeterRequests.ToList()).OrderByDescending(p => p.TurnId).First().TurnId + 1);

            }
        }
        /// <summary>
        /// Select [MeterRequest-type Object] to send to meter
        /// </summary>
        /// <param name="metername">Unique Meter Name</param>
        /// <returns>[MeterRequest-type Object]</returns>
        public MeterRequest NextRequestToSend(string metername)
        {
            lock (Instance.MeterRequests)
            {
                // Picks the waiting request with the lowest TurnId for this meter, skipping any
                // that FailedToBuild. Returns null when there is none.
                return (this.MeterRequests.ToList()).Where(p => p.MeterName == metername && p.RequestMeterDateTime == null && p.ResponseMeterDateTime == null && !p.FailedToBuild).OrderBy(p => p.TurnId).FirstOrDefault();
            }
        }
        /// <summary>
        /// Get All Complete Meter Requests
        /// </summary>
        /// <returns>[List-MeterRequest-type]</returns>
        public List<MeterRequest> GetCompleteMeterRequest()
        {
            try
            {
                lock (Instance.MeterRequests)
                {
                    // A request counts as complete once its meter answered or once it could not be
                    // built.
                    return MeterRequests.ToList().Where(p => p.ResponseMeterDateTime != null || p.FailedToBuild).ToList();

                }
            }
            catch (Exception ie)
            {
                throw new Exception(ie.Message);
            }

        }
        /// <summary>
        /// Select All Complete Readings
        /// </summary>
        /// <returns>[List-Reading-type]</returns>
        public List<Reading> GetCompleteReadings()
        {
            List<Reading> rs = new List<Reading>();
            // Iterates over a copied list, so other threads can add requests meanwhile. The lock
            // is taken again for each request while its readings are appended.
            foreach (MeterRequest req in GetCompleteMeterRequest().ToList())
            {
                lock (Instance.MeterRequests)
                {
                    rs.AddRange(req.Readings);
                }
            }
            return rs;
        }
        /// <summary>
        /// Select [List of MeterRequests] by request Id [GUID]
        /// </summary>
        /// <param name="requestId">Input Object's GUID</param>
        /// <returns>[List of MeterRequest]</returns>
        public List<MeterRequest> GetMeterRequestsByRequestId(Guid requestId)
        {
            lock (Instance.MeterRequests)
            {
                return MeterRequests.ToList().Where(p => p.MdmRequestId == requestId).ToList();
            }
        }
        private bool IsMeterBusy(string metername)
        {
            lock (Instance.MeterRequests)
            {
                // Busy means the request was sent to the meter but no response time is recorded
                // yet.
                return MeterRequests.ToList().Any(p => p.MeterName == metername && p.RequestMeterDateTime != null && p.ResponseMeterDateTime == null);
            }
        }
    
        /// <summary>
        /// The request is retried in place rather than re-added: it first gets a new turn and one
        /// more failure, and only after the delay is RequestMeterDateTime cleared. Until then
        /// NextRequestToSend skips it. None of these field changes hold the list lock.
        /// </summary>
        public async Task ReturnRequestToQueue(MeterRequest nextRequest)
        {
            nextRequest.TurnId = GenerateNextTurnId(nextRequest.MeterName);
            nextRequest.FailedCount++;
            await Task.Delay(ConfigurableConsts.MeterHasErrorRetryTimeSpan);
            nextRequest.RequestMeterDateTime = null;
        }
        public static void SetMeterResponseDatetime(MeterRequest nextRequest)
        {
            // Setting this marks the request complete for GetCompleteMeterRequest and ends its
            // busy state. It uses local time.
            nextRequest.ResponseMeterDateTime = DateTime.Now;
        }
    }
}
