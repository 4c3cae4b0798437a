/*
 * Describes a firmware image transfer to a set of meters and the per-meter progress that comes
 * back. ImageTransferInput carries the firmware and the target meters, and ImageTransferResults
 * groups one ImageTransferResultDetail per meter under a parent guid. Each detail accumulates
 * ProgressiveResult entries until TotallyFinished. CommandId has no DataMember attribute, so
 * DataContractSerializer does not send it.
 */
using System;
using System.Collections.Generic;
using Contracts;
using System.Runtime.Serialization;

namespace Contracts
{
    [DataContract]
    public class ImageTransferInput
    {
        [DataMember]
        public Firmware firmware { get; set; }
        [DataMember]
        public List<MeterActivationInfo> meterActivationInfos { get; set; }
        [DataMember]
        public Guid guidImageTransferInput { get; set; }
        [DataMember]
        public Contracts.ServiceEnums.RequestTypeEnum RequestType { get; set; }
        /// <summary>
        /// key int means CommandEnum.startImageTransferMdm and CommandEnum.imageVerifyMdm and CommandEnum.imageActivateMdm
        /// </summary>
        public Dictionary<int, long> CommandId { get; set; }
    }
    [DataContract]
    public class ImageTransferResultDetail
    {
        [DataMember]
        public string imageIdentifier { get; set; }
        [DataMember]
        public Meter meter { get; set; }
        // guidImageTransferInput 
        [DataMember]
        public Guid parentGuid { get; set; }
        [DataMember]
        public List<ProgressiveResult> progressiveResults { get; set; }
        [DataMember]
        public DateTime? ResponseToMdmDateTime { get; set; }
        [DataMember]
        public bool TotallyFinished { get; set; }
        /// <summary>
        /// Although private, this property is marked DataMember, so DataContractSerializer still
        /// writes it. Other code reaches it only through the two methods below.
        /// </summary>
        [DataMember]
        private bool asyncSentFlag { get; set; }
        public bool getAsyncSentFlag()
        {
            return asyncSentFlag;
        }
        public void setAsyncSentFlag(bool val)
        {
            asyncSentFlag = val;
        }

        /// <summary>
        /// Starts unfinished, unsent and with an empty progress list. Deserialization skips this
        /// constructor.
        /// </summary>
        public ImageTransferResultDetail()
        {
            TotallyFinished = false;
            asyncSentFlag = false;
            progressiveResults = new List<ProgressiveResult>();
        }

    }
    [DataContract]
    public class ImageTransferResults
    {
        [DataMember]
        public Guid guidParent
        {
            get;
            set;
        }
        [DataMember]
        public List<ImageTransferResultDetail> imageTransferResultDetails { get; set; }
        public ImageTransferResults()
        {
            imageTransferResultDetails = new List<ImageTransferResultDetail>();
        }

    }
}
