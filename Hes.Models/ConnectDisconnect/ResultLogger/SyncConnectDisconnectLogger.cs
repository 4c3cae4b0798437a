/*
 * Records connect/disconnect outcomes directly on a ConnectDisconnectResultDetail handed in by the
 * caller. The results are therefore visible through that same object once log returns.
 */
using System.Collections.Generic;
using System.Text;
using Contracts;
using DALRETEC.Atomic.Common;

namespace Hes.Models.ConnectDisconnect.ResultLogger
{
    public class SyncConnectDisconnectLogger: IConnectDisconnectLogger
    {
        public ConnectDisconnectResultDetail connectDisconnectResultDetail { get; set; }

        public SyncConnectDisconnectLogger(ConnectDisconnectResultDetail connectDisconnectResultDetail)
        {
            this.connectDisconnectResultDetail = connectDisconnectResultDetail;
        }

        public void log(List<ReadingQuality> readingQualities, string additionalMessage)
        {
            // A null list leaves the detail untouched.
            if (readingQualities != null)
            {

                bool checkSuccess = ResultChecker.SingleCheckSuccess(readingQualities);

                StringBuilder returnSb = new StringBuilder();
                foreach (var item in readingQualities)
                {
                    returnSb.Append(item.Comment + " ");
                }
                // Strips the space left after the last comment. An empty list yields an empty tail
                // after " , ".
                if (returnSb.Length > 0)
                    returnSb.Remove(returnSb.Length - 1, 1);
                this.log(checkSuccess, additionalMessage + " , " + returnSb.ToString());
            }
        }


        public void log(bool success, string additionalMessage)
        {
            // Each call overwrites IsSuccessful but appends to Message, so the flag reflects only
            // the last call.
            connectDisconnectResultDetail.IsSuccessful = success;
            connectDisconnectResultDetail.Message += additionalMessage;
        }
    }
}
