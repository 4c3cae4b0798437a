/*
 * Turns config results into one success flag and one message, then appends a
 * ConfigDeviceResultDetail tagged with this logger's request id and the meter's tracking code to
 * the shared ready list on ClientsRequestManager. The list overload works out success through
 * ResultChecker, joins the comments and passes both to the bool overload, so both paths end in the
 * same locked Add.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Contracts;
using DALRETEC.Atomic.Common;

namespace Hes.Models.ConfigDevices.ResultLogger
{
    /// <summary>
    /// Queues config results into the shared request manager.
    /// </summary>
    public class AsyncConfigLogger : IConfigDeviceLogger
    {
        public Guid guidConnectDisconnectInput { get; set; }
        public Meter meter { get; set; }
        public AsyncConfigLogger(Meter meter, Guid guidConnectDisconnectInput)
        {
            this.guidConnectDisconnectInput = guidConnectDisconnectInput;
            this.meter = meter;
        }

        /// <summary>
        /// A null list logs nothing. The comments are space-joined with the trailing space trimmed.
        /// </summary>
        public void log(List<ReadingQuality> readingQualities, string additionalMessage)
        {
            try
            {
                if (readingQualities != null)
                {
                    // The flag covers the whole list in one ResultChecker call, not each item on
                    // its own.
                    bool checkSuccess = ResultChecker.SingleCheckSuccess(readingQualities);

                    StringBuilder returnSb = new StringBuilder();
                    foreach (var item in readingQualities)
                    {
                        // For comments "A" and "B" the builder holds "A B " and the trim below
                        // leaves "A B", so the logged message is additionalMessage + " , A B".
                        returnSb.Append(item.Comment + " ");
                    }
                    if (returnSb.Length > 0)
                        returnSb.Remove(returnSb.Length - 1, 1);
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
                // Uses the config-device lock that the engine holds while it clears the sent
                // results.
                lock (ClientsRequestManager.Instance.lockconfigDeviceRequests)
                {

                    // Every result added by this instance carries the same RequestId, taken from
                    // guidConnectDisconnectInput.
                    ClientsRequestManager.Instance.readyConfigDeviceDetails.Add(new ConfigDeviceResultDetail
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
