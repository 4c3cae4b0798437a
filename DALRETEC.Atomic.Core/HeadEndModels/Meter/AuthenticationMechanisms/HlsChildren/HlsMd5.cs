/*
 * Runs HLS passes 3 and 4 with MD5. pass3 answers the meter's challenge stoc with MD5 of stoc
 * followed by the LLS password, and keeps the meter's reply in responseReplyToHls. pass4 checks
 * that the reply equals MD5 of this side's challenge ctos followed by the same password. The base
 * class calls the passes in order and stops on any result other than NotCompleted, and sync and
 * async variants share the stored reply.
 */
using Contracts;
using DALRETEC.Atomic.Ciphering.Libs;
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.HeadEndModels.Meter.AuthenticationMechanisms.HlsChildren
{
    public class HlsMd5 : IHlsMechanism
    {
        
        /// <summary>
        /// Names MD5 in the AARQ, which has to happen before pass1 sends it; doing it in the
        /// constructor ensures that order.
        /// </summary>
        public HlsMd5(DlmsCosemMeter meter):base(meter)
        {
            this.meter.Aarq.AssociationModel.MechanismNames = Contracts.Enums.MechanismNamesEnum.Cosem_High_Level_Security_Mechanism_Name_Using_MD5;
        }

        /// <summary>
        /// Written by pass3 and read by pass4; it is null until a pass3 has sent, and pass4 then
        /// throws inside its try and returns FailedToMakeAssociation.
        /// </summary>
        [WebApiBackEnd.ApiVisible(false)]
        public Action_Response_Normal responseReplyToHls { get; set; }

        public override async Task<AssociationResult> pass3Async()
        {
            try
            {
                // Challenge bytes come first, then password bytes. For example, a 16-byte stoc and
                // an 8-byte password give a 24-byte input and a 16-byte digest.
                byte[] hashConcatenetadStoc = MD5.HashToMd5(stoc.Concat(meter.meterInfo.LlsPassword).ToList());
                byte invokeID = (byte)meter.invokeIdManager.Next(meter.autoClearInvokeId);
                InvokeID_and_priority invokeID_and_priority = new InvokeID_and_priority(invokeID, Service_class.CONFIRMED, Contracts.Enums.Priority.NORMAL);

                // create Request Action of object authentication for HLS based on meter Association_Logical_Name object complete the request action method descriptor
                Action_Request_Normal requestReplyToHls = new Action_Request_Normal(invokeID_and_priority, new Cosem_Method_Descriptor(15, "0000280000FF", (sbyte)1), new TLV(Contracts.Data_Formats.Data.octet_string, (uint)Contracts.Utility.ConvertToHexStringWithout(hashConcatenetadStoc).Length, Contracts.Utility.ConvertToHexStringWithout(hashConcatenetadStoc)));

                // A reply of another APDU type fails the cast and ends in FailedToMakeAssociation.
                responseReplyToHls = (Action_Response_Normal)await meter.SendAndReceivePacketAsync(requestReplyToHls);
                // Sending is not acceptance; pass4 decides, so NotCompleted lets the sequence go
                // on.
                return new AssociationResult { result = AssociationResult.MeterAssociationResult.NotCompleted };
            }
            catch (Exception ex)
            {
                return new AssociationResult { result = AssociationResult.MeterAssociationResult.FailedToMakeAssociation, message = ex.Message  };
            }
        }

        /// <summary>
        /// A non-success action result means the meter rejected this side's digest, so its own
        /// digest is not checked.
        /// </summary>
        public override async Task<AssociationResult> pass4Async()
        {
            try
            {
                if (responseReplyToHls.single_response.result != Contracts.Enums.Action_Result.success)
                    return new AssociationResult { result = AssociationResult.MeterAssociationResult.RejectedByMeter };
                // Expected answer uses this side's own challenge from pass1 with the same
                // password, so only a meter holding that password can produce it.
                byte[] hashCtoS = MD5.HashToMd5(ctos.Concat(meter.meterInfo.LlsPassword).ToList());

                // Compares the meter's value as text with the hex digest ignoring case. This
                // relies on DataTlv.val printing as hex without separators, the same form
                // ConvertToHexStringWithout produces.
                if (!String.Equals(responseReplyToHls.single_response.DataTlv.val.ToString(), Contracts.Utility.ConvertToHexStringWithout(hashCtoS), StringComparison.CurrentCultureIgnoreCase))
                {
                    return new AssociationResult { result = AssociationResult.MeterAssociationResult.RejectedByMeter };
                }
                else
                {
                    return new AssociationResult { result = AssociationResult.MeterAssociationResult.Accepted };
                }
            }
            catch (Exception ex)
            {
                return new AssociationResult { result = AssociationResult.MeterAssociationResult.FailedToMakeAssociation, message = ex.Message };
            }
        }

        /// <summary>
        /// Blocking twin of pass3Async with the same steps, differing only in the send call.
        /// </summary>
        public override AssociationResult pass3()
        {
            try
            {
                byte[] hashConcatenetadStoc = MD5.HashToMd5(stoc.Concat(meter.meterInfo.LlsPassword).ToList());
                byte invokeID = (byte)meter.invokeIdManager.Next(meter.autoClearInvokeId);
                InvokeID_and_priority invokeID_and_priority = new InvokeID_and_priority(invokeID, Service_class.CONFIRMED, Contracts.Enums.Priority.NORMAL);

                // create Request Action of object authentication for HLS based on meter Association_Logical_Name object complete the request action method descriptor
                Action_Request_Normal requestReplyToHls = new Action_Request_Normal(invokeID_and_priority, new Cosem_Method_Descriptor(15, "0000280000FF", (sbyte)1), new TLV(Contracts.Data_Formats.Data.octet_string, (uint)Contracts.Utility.ConvertToHexStringWithout(hashConcatenetadStoc).Length, Contracts.Utility.ConvertToHexStringWithout(hashConcatenetadStoc)));

                responseReplyToHls = (Action_Response_Normal)meter.SendAndReceivePacket(requestReplyToHls);
                return new AssociationResult { result = AssociationResult.MeterAssociationResult.NotCompleted };
            }
            catch (Exception ex)
            {
                return new AssociationResult { result = AssociationResult.MeterAssociationResult.FailedToMakeAssociation, message = ex.Message };
            }
        }

        /// <summary>
        /// Blocking twin of pass4Async with identical checks on the same stored reply.
        /// </summary>
        public override AssociationResult pass4()
        {
            try
            {
                if (responseReplyToHls.single_response.result != Contracts.Enums.Action_Result.success)
                    return new AssociationResult { result = AssociationResult.MeterAssociationResult.RejectedByMeter };
                byte[] hashCtoS= MD5.HashToMd5(ctos.Concat(meter.meterInfo.LlsPassword).ToList());

                if (!String.Equals(responseReplyToHls.single_response.DataTlv.val.ToString(), Contracts.Utility.ConvertToHexStringWithout(hashCtoS), StringComparison.CurrentCultureIgnoreCase))
                {
                    return new AssociationResult { result = AssociationResult.MeterAssociationResult.RejectedByMeter };
                }
                else
                {
                    return new AssociationResult { result = AssociationResult.MeterAssociationResult.Accepted };
                }
            }
            catch (Exception ex)
            {
                return new AssociationResult { result = AssociationResult.MeterAssociationResult.FailedToMakeAssociation, message = ex.Message };
            }
        }
    }
}
