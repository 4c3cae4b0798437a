/*
 * Writes configuration outcomes straight into a shared ConfigDeviceResultDetail. The list overload
 * turns reading qualities into a success flag and a message, then hands both to the flag overload.
 */
using System.Collections.Generic;
using System.Text;
using Contracts;
using DALRETEC.Atomic.Common;

namespace Hes.Models.ConfigDevices.ResultLogger
{
    public class SyncConfigLogger : IConfigDeviceLogger
    {
        public ConfigDeviceResultDetail ConfigDeviceResultDetail { get; set; }
        

        public SyncConfigLogger(ConfigDeviceResultDetail ConfigDeviceResultDetail)
        {
            this.ConfigDeviceResultDetail = ConfigDeviceResultDetail;
        }

        public void log(List<ReadingQuality> readingQualities, string additionalMessage)
        {
            // A null list records nothing and leaves the detail unchanged.
            if (readingQualities != null)
            {

                bool checkSuccess = ResultChecker.SingleCheckSuccess(readingQualities);

                StringBuilder returnSb = new StringBuilder();
                foreach (var item in readingQualities)
                {
                    returnSb.Append(item.Comment + " ");
                }
                // Drops the trailing space, so comments "A" and "B" give "A B".
                if (returnSb.Length > 0)
                    returnSb.Remove(returnSb.Length - 1, 1);
                this.log(checkSuccess, additionalMessage + " , " + returnSb.ToString());
            }
        }


        public void log(bool success, string additionalMessage)
        {
            ConfigDeviceResultDetail.IsSuccessful = success;
            // Message is appended to, so repeated calls accumulate text, while IsSuccessful keeps
            // only the latest call's flag.
            ConfigDeviceResultDetail.Message += additionalMessage;
        }
    }
}
