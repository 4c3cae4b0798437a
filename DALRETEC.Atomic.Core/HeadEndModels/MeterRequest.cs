/*
 * Holds one request to a meter and its response as XDLMS APDUs, along with their tags, the meter
 * name, and timestamps for each stage of the request. It also carries any readings and flags for
 * failure and association state. yieldInvokeId takes one invoke id from the meter's
 * invokeIdManager and stamps it onto every block in buildBlocks, so all blocks of the request
 * share the same id.
 */
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using System;
using System.Collections.Generic;

namespace DALRETEC.Atomic.Core.HeadEndModels
{
    public class MeterRequest
    {
		public Guid Id { get; set; }
		public int TurnId { get; set; }
		public string MeterName { get; set; }
		public Guid MdmRequestId { get; set; }
		public TAG RequestTag { get; set; }
		public TAG ResponseTag { get; set; }
		public XDLMS_APDU Request { get; set; }
		public XDLMS_APDU Response { get; set; }
		public DateTime RequestCreatedDateTime { get; set; }
		public DateTime? RequestMeterDateTime { get; set; }
		public DateTime? ResponseMeterDateTime { get; set; }
		public DateTime? ResponseAsyncAckDateTime { get; set; }
		public DateTime? ResponseMdmDateTime { get; set; }
		public List<Contracts.Reading> Readings { get; set; }

        //Failure
        public Boolean FailedToBuild { get; set; }
        public byte FailedCount { get; set; }
        public DateTime? LastMeterFailedDateTime { get; set; }
        public List<XDLMS_APDU> buildBlocks { get; set; }
        public Boolean failedToSendOrReceive { get; set; }

        public Boolean AssociationExpired { get; set; }
        public Boolean AssociationClosedForcably { get; set; }

        /// <summary>
        /// Returns false instead of throwing on any failure, including a null meter or buildBlocks.
        /// Blocks stamped before the failure keep the new id.
        /// </summary>
        public bool yieldInvokeId(DlmsCosemMeter meter)
        {
            try
            {
                byte invokeId = (byte)meter.invokeIdManager.Next(meter.autoClearInvokeId);

                foreach (var xdlmsAPDu in this.buildBlocks)
                {
                    meter.invokeIdManager.setInvokeID(xdlmsAPDu, invokeId);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
