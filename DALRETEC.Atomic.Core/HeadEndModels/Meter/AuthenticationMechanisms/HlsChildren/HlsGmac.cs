/*
 * Runs the third and fourth HLS passes with GMAC. In pass3 it answers the meter's challenge stoc
 * with a GMAC tag, and in pass4 it checks the meter's tag over this side's own challenge ctos.
 * pass3 and pass3Async build f(StoC) from a security control byte, an invocation counter and the
 * tag from createHash, send it as an action request, and store the reply in responseReplyToHls.
 * pass4 and pass4Async split that reply into the same three parts and recompute the tag with the
 * meter's system title. The base class calls the passes in order and stops at the first result
 * other than NotCompleted; both sync and async variants share icCounter and responseReplyToHls.
 */
using Contracts;
using DALRETEC.Atomic.Ciphering.AesGcmManagement;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.Specifications.Base.Meter;
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ByteBuffer = DALRETEC.Atomic.Common.ByteBuffer;

namespace DALRETEC.Atomic.Core.HeadEndModels.Meter.AuthenticationMechanisms.HlsChildren
{
    public class HlsGmac : IHlsMechanism
    {
        /// <summary>
        /// Hidden from the web API. Its sysT goes into the IV of the tag this side sends in pass3;
        /// pass4 uses the meter's own system title instead.
        /// </summary>
        [WebApiBackEnd.ApiVisible(false)]
        public ServerSystemTitle serverSystemTitle { get; set; }

        /// <summary>
        /// Invocation counter for outgoing tags. It is read and then incremented by every pass3 or
        /// pass3Async call on this object and is never reset here.
        /// </summary>
        public UInt32 icCounter = 1;

        /// <summary>
        /// Sets the mechanism name in the AARQ before pass1 sends it, so the meter is told GMAC is
        /// used, and builds the system title from the meter's LogicalDeviceName.
        /// </summary>
        public HlsGmac(DlmsCosemMeter meter) : base(meter)
        {
            this.meter.Aarq.AssociationModel.MechanismNames = Contracts.Enums.MechanismNamesEnum.Cosem_High_Level_Security_Mechanism_Name_Using_GMAC;
            this.serverSystemTitle = ServerSystemTitleFactory.Instance.createServerSystemTitle(meter.LogicalDeviceName);
        }

        /// <summary>
        /// Written by pass3 and read by pass4, so it is null until a pass3 has sent. A pass4
        /// without it throws inside its try and returns FailedToMakeAssociation.
        /// </summary>
        [WebApiBackEnd.ApiVisible(false)]
        public Action_Response_Normal responseReplyToHls { get; set; }

        public override async Task<AssociationResult> pass3Async()
        {
            try
            {
                // The same security control byte is both the first byte of f(StoC) and the first
                // byte of the hashed material, so the meter can rebuild the exact GMAC input.
                Security_Control_Byte SC = new Security_Control_Byte(Ciphering.Model.EnumsKeyManagement.Key_Set.Unicast, Ciphering.Model.EnumsKeyManagement.SecurityType.AuthenticationOnly, Ciphering.Model.EnumsKeyManagement.Security_Suite_Id.Zero, Ciphering.Model.EnumsKeyManagement.CompressionUse.NoCompression);
                InvocationCounter IC = new InvocationCounter();
                // Post-increment: with icCounter at 1 this IC carries 1 and the field becomes 2,
                // so the next pass3 sends 2.
                IC.SetIC(icCounter++);
                // Tag over the meter's challenge using this side's system title. A missing
                // authentication key throws, and the catch below turns that into
                // FailedToMakeAssociation with its message.
                List<byte> T = createHash(stoc, SC, IC, serverSystemTitle.getServerSystemTitle().sysT);
                // Layout is control byte, invocation counter bytes, then tag, which is the same
                // order pass4 expects when it parses the meter's answer.
                List<byte> fstoc = new List<byte>();
                fstoc.Add(SC.toByte());
                fstoc.AddRange(IC.toByteList());
                fstoc.AddRange(T);
                // The payload goes into the octet-string TLV as hex text without separators.
                string fstocBytes = Contracts.Utility.ConvertToHexStringWithout(fstoc.ToArray());
                // fill Invocation id with id
                byte invokeID = (byte)meter.invokeIdManager.Next(meter.autoClearInvokeId);
                // Create the Confirmed Service Class with Normal priority that we share its invoke id
                InvokeID_and_priority invokeID_and_priority = new InvokeID_and_priority(invokeID, Service_class.CONFIRMED, Contracts.Enums.Priority.NORMAL);
                // create Request Action of object authentication for HLS based on meter Association_Logical_Name object complete the request action method descriptor
                Action_Request_Normal requestReplyToHls = new Action_Request_Normal(invokeID_and_priority, new Cosem_Method_Descriptor(15, "0000280000FF", (sbyte)1), new TLV(Contracts.Data_Formats.Data.octet_string, (uint)fstocBytes.Length, fstocBytes));

                // A reply of any other APDU type fails the cast, and the catch reports it as
                // FailedToMakeAssociation.
                responseReplyToHls = (Action_Response_Normal)await meter.SendAndReceivePacketAsync(requestReplyToHls);
                // Only the sending has succeeded; the verdict comes from pass4, so NotCompleted
                // lets the base class go on.
                return new AssociationResult { result = AssociationResult.MeterAssociationResult.NotCompleted };
            }
            catch (Exception ex)
            {
                return new AssociationResult { result = AssociationResult.MeterAssociationResult.FailedToMakeAssociation, message = ex.Message };
            }
        }
        /// <summary>
        /// Blocking twin of pass3Async with the same steps, differing only in the send call; both
        /// advance the same icCounter.
        /// </summary>
        public override AssociationResult pass3()
        {
            try
            {
                Security_Control_Byte SC = new Security_Control_Byte(Ciphering.Model.EnumsKeyManagement.Key_Set.Unicast, Ciphering.Model.EnumsKeyManagement.SecurityType.AuthenticationOnly, Ciphering.Model.EnumsKeyManagement.Security_Suite_Id.Zero, Ciphering.Model.EnumsKeyManagement.CompressionUse.NoCompression);
                InvocationCounter IC = new InvocationCounter();
                IC.SetIC(icCounter++);
                List<byte> T = createHash(stoc, SC, IC, serverSystemTitle.getServerSystemTitle().sysT);
                List<byte> fstoc = new List<byte>();
                fstoc.Add(SC.toByte());
                fstoc.AddRange(IC.toByteList());
                fstoc.AddRange(T);
                string fstocBytes = Contracts.Utility.ConvertToHexStringWithout(fstoc.ToArray());
                // fill Invocation id with id
                byte invokeID = (byte)meter.invokeIdManager.Next(meter.autoClearInvokeId);
                // Create the Confirmed Service Class with Normal priority that we share its invoke id
                InvokeID_and_priority invokeID_and_priority = new InvokeID_and_priority(invokeID, Service_class.CONFIRMED, Contracts.Enums.Priority.NORMAL);
                // create Request Action of object authentication for HLS based on meter Association_Logical_Name object complete the request action method descriptor
                Action_Request_Normal requestReplyToHls = new Action_Request_Normal(invokeID_and_priority, new Cosem_Method_Descriptor(15, "0000280000FF", (sbyte)1), new TLV(Contracts.Data_Formats.Data.octet_string, (uint)fstocBytes.Length, fstocBytes));

                responseReplyToHls = (Action_Response_Normal)meter.SendAndReceivePacket(requestReplyToHls);
                return new AssociationResult { result = AssociationResult.MeterAssociationResult.NotCompleted };
            }
            catch (Exception ex)
            {
                return new AssociationResult { result = AssociationResult.MeterAssociationResult.FailedToMakeAssociation, message = ex.Message };
            }
        }

        /// <summary>
        /// A non-success action result means the meter refused the tag sent in pass3, so no hash
        /// check is done.
        /// </summary>
        public override async Task<AssociationResult> pass4Async()
        {
            try
            {
                if (responseReplyToHls.single_response.result != Contracts.Enums.Action_Result.success)
                    return new AssociationResult { result = AssociationResult.MeterAssociationResult.RejectedByMeter };
                // The meter's f(CtoS) arrives as hex text and is turned back into bytes below.
                string meterFctos = responseReplyToHls.single_response.DataTlv.val.ToString();
                string sysTMeter = meter.systemTitle.sysT;

                // parse stocF and get its components
                ByteBuffer buf = new ByteBuffer(Contracts.Utility.FillBytesByHexString(meterFctos));
                // Parsing order mirrors the layout built in pass3: one control byte, four counter
                // bytes, and whatever is left in buf is the meter's tag.
                Security_Control_Byte SC = Security_Control_Byte.readByte(buf.popUInt8());
                InvocationCounter ic = InvocationCounter.fillByBytes(buf.popBytes(4));
                List<byte> meterHashCtos = buf.bytes;

                // Verify The Hash
                List<byte> T = createHash(ctos, SC, ic, sysTMeter);
                // The expected tag is built from ctos with the meter's control byte, counter and
                // system title. Both tags are compared as hex text ignoring case, so only the byte
                // values matter.
                if (!String.Equals(Contracts.Utility.ConvertToHexStringWithout(meterHashCtos.ToArray()),
                    Contracts.Utility.ConvertToHexStringWithout(T.ToArray()), StringComparison.CurrentCultureIgnoreCase))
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
        /// Blocking twin of pass4Async with identical logic, reading the same responseReplyToHls
        /// left by either pass3 variant.
        /// </summary>
        public override AssociationResult pass4()
        {
            try
            {
                if (responseReplyToHls.single_response.result != Contracts.Enums.Action_Result.success)
                    return new AssociationResult { result = AssociationResult.MeterAssociationResult.RejectedByMeter };
                string meterFctos = responseReplyToHls.single_response.DataTlv.val.ToString();
                string sysTMeter = meter.systemTitle.sysT;

                // parse stocF and get its components
                ByteBuffer buf = new ByteBuffer(Contracts.Utility.FillBytesByHexString(meterFctos));
                Security_Control_Byte SC = Security_Control_Byte.readByte(buf.popUInt8());
                InvocationCounter ic = InvocationCounter.fillByBytes(buf.popBytes(4));
                List<byte> meterHashCtos = buf.bytes;

                // Verify The Hash
                List<byte> T = createHash(ctos, SC, ic, sysTMeter);
                if (!String.Equals(Contracts.Utility.ConvertToHexStringWithout(meterHashCtos.ToArray()),
                    Contracts.Utility.ConvertToHexStringWithout(T.ToArray()), StringComparison.CurrentCultureIgnoreCase))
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
        /// The GMAC input is the control byte, then the authentication key, then data. For example,
        /// a 16-byte key and a 16-byte challenge give 33 bytes. The IV comes from the counter and
        /// system title, and the GMAC key is EK, so both keys must match the meter's for the tags
        /// to agree.
        /// </summary>
        public List<byte> createHash(List<byte> data, Security_Control_Byte SC, InvocationCounter ic, string sysTitle)
        {
            try
            {
                List<byte> ToBeHashedMaterial = new List<byte>();
                ToBeHashedMaterial.Add(SC.toByte());

                // Fails early with a readable message when no authentication key is loaded;
                // callers return that message inside FailedToMakeAssociation.
                if (meter.meterInfo.AK_GlobalUnicast == null || meter.meterInfo.AK_GlobalUnicast.encryptionKey == null)
                {
                    throw new Exception("Exception in GMAC: Authentication key is null");
                }

                ToBeHashedMaterial.AddRange(meter.meterInfo.AK_GlobalUnicast.encryptionKey);
                ToBeHashedMaterial.AddRange(data);
                // create IV 12 octet
                List<byte> iv = InitializationVector.generate(ic, sysTitle);
                // Gets Hash(T) aka AT(T)
                Ciphering.Libs.AES_GCM AESGCM = new Ciphering.Libs.AES_GCM();
                // The authentication key only enters as hashed data, while the encryption key is
                // the GMAC key itself.
                return AESGCM.GmacHash(ToBeHashedMaterial.ToArray(), iv.ToArray(), meter.meterInfo.EK_GlobalUnicast.encryptionKey.ToArray()).ToList();
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
