using System;
using Contracts;
using DALRETEC.Atomic.Common;

namespace DALRETEC.Atomic.Core.Queues.Clients.ClientsRequests
{
    public class HeadEndBasicRequests
    {
        public HeadEndServiceParameter headEndServiceParameter { get; set; }
        public HeadEndBasicRequests(HeadEndServiceParameter h)
        {
            headEndServiceParameter = h;
        }
        /// <summary>
        /// Adds one ServerInTheMiddleInfo per meter, recording this server's first IP and the start
        /// time. ServerInTheMiddleInfos must already be non-null, or the generic exception is
        /// thrown.
        /// </summary>
        public virtual HeadEndServiceParameter Initialize()
        {
            try
            {
                foreach (var meterReadings in headEndServiceParameter.MetersReadings)
                {
                    meterReadings.ServerInTheMiddleInfos.Add(new ServerInTheMiddleInfo { ipAddress = IpManipulations.Instance.FirstIpAddress, startTime = DateTime.Now });
                }
                return headEndServiceParameter;
            }
            catch
            {
                throw new Exception("Cannot Process the request' ");
            }
        }


        /// <summary>
        /// Clears all readings, so a SingleError carries only the message. This changes the caller's
        /// parameter object in place.
        /// </summary>
        public virtual HeadEndServiceParameter ReturnSingleMessageToMdm(string message)
        {
            headEndServiceParameter.ResponseMessage = message;
            headEndServiceParameter.MetersReadings = null;
            headEndServiceParameter.ResponseType = Contracts.ServiceEnums.ResponseTypeEnum.SingleError;
            return headEndServiceParameter;
        }

        /// <summary>
        /// Leaves the readings in place and only marks the response type as AsyncAcknoledge.
        /// </summary>
        public virtual HeadEndServiceParameter ReturnAsyncRegistrationMessageToMdm()
        {
            headEndServiceParameter.ResponseType = Contracts.ServiceEnums.ResponseTypeEnum.AsyncAcknoledge;
            return headEndServiceParameter;
        }
    }

}
