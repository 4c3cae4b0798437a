/*
 * Reports connect/disconnect results for an asynchronous request by queuing a new
 * ConnectDisconnectResultDetail into ClientsRequestManager's shared readyConnectDisconnect list.
 * Each entry is tagged with the request Guid and the meter's tracking code. The list overload
 * condenses reading qualities into a flag and a joined comment string before delegating to the
 * flag overload.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Contracts;
using DALRETEC.Atomic.Common;

namespace Hes.Models.ConnectDisconnect.ResultLogger
{
    public class AsyncConnectDisconnectLogger : IConnectDisconnectLogger
    {
        public Guid guidConnectDisconnectInput { get; set; }
        public Meter meter { get; set; }
        public AsyncConnectDisconnectLogger(Meter meter, Guid guidConnectDisconnectInput)
        {
            this.guidConnectDisconnectInput = guidConnectDisconnectInput;
            this.meter = meter;
        }

        public void log(List<ReadingQuality> readingQualities, string additionalMessage)
        {
            try
            {
                // A null list queues no result for this request.
                if (readingQualities != null)
                {
                    bool checkSuccess = ResultChecker.SingleCheckSuccess(readingQualities);

                    StringBuilder returnSb = new StringBuilder();
                    foreach (var item in readingQualities)
                    {
                        returnSb.Append(item.Comment + " ");
                    }
                    if (returnSb.Length > 0)
                        returnSb.Remove(returnSb.Length - 1, 1);
                    // With additionalMessage "Done" and comments "A" and "B", the queued message
                    // is "Done , A B".
                    this.log(checkSuccess, additionalMessage + " , " + returnSb.ToString());
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public void log(bool success, string additionalMessage)
        {
            try
            {
                // Additions happen under lockconnectDisconnectRequests, so any code reading
                // readyConnectDisconnect must take the same lock.
                lock (ClientsRequestManager.Instance.lockconnectDisconnectRequests)
                {
                    // Each call adds a separate entry, so two log calls for one request leave two
                    // results with the same RequestId.
                    ClientsRequestManager.Instance.readyConnectDisconnect.Add(new ConnectDisconnectResultDetail
                    {
                        RequestId = this.guidConnectDisconnectInput,
                        Message = additionalMessage,
                        IsSuccessful = success,
                        MeterTrackingCode = meter.MeterTrackingCode

                    });
                }
            }
            catch (Exception)
            {

                throw;
            }
        }
    }
}
