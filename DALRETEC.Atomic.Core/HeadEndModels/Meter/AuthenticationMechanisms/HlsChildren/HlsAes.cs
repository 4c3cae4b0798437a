/*
 * Runs the closing two passes of a high-level-security association with a DLMS meter, in blocking
 * and async forms that behave alike. Pass 3 encrypts the stoc bytes with AES-128 in ECB mode,
 * keyed by the meter's LlsPassword, and sends the result to the meter in an action request. It
 * keeps the meter's reply in responseReplyToHls. Pass 4 reads that reply, computes its own value
 * from ctos the same way, and accepts the meter only if the two match. So pass 3 must run before
 * pass 4 on the same instance.
 */
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.Specifications.Base.Meter;
using DALRETEC.Atomic.Core;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Security.Cryptography;
using static DALRETEC.Atomic.Ciphering.Model.EnumsKeyManagement;
using DALRETEC.Atomic.Ciphering.AesGcmManagement;
using DALRETEC.Atomic.Ciphering.Libs;
using Contracts;
using DALRETEC.Atomic.Ciphering.Model.Keys;
using static DALRETEC.Atomic.Common.Consts;
using ByteBuffer = DALRETEC.Atomic.Common.ByteBuffer;

namespace DALRETEC.Atomic.Core.HeadEndModels.Meter.AuthenticationMechanisms.HlsChildren
{
    /// <summary>
    /// One instance serves one meter. Its state (icCounter and the stored reply) is carried from
    /// pass 3 to pass 4.
    /// </summary>
    public class HlsAes : IHlsMechanism
    {
        /// <summary>
        /// Built from the meter's LogicalDeviceName. Pass 3 reads sysT from it when it calls
        /// createCipher.
        /// </summary>
        public ServerSystemTitle serverSystemTitle { get; set; }
        /// <summary>
        /// Set only by pass 3 and read by pass 4. If pass 4 runs while this is still null, the
        /// dereference throws and the catch returns FailedToMakeAssociation.
        /// </summary>
        public Action_Response_Normal responseReplyToHls { get; set; }
        /// <summary>
        /// The value is used and then incremented. The first pass 3 uses 1 and leaves 2, so each
        /// further pass 3 on this instance uses the next number.
        /// </summary>
        public UInt32 icCounter = 0x00000001;
        public HlsAes(DlmsCosemMeter meter) : base(meter)
        {
            // Sets the association request's mechanism name to the COSEM high-level-security
            // mechanism, so the meter expects passes 3 and 4 after the association request.
            this.meter.Aarq.AssociationModel.MechanismNames = Contracts.Enums.MechanismNamesEnum.Cosem_High_Level_Security_Mechanism_Name;
            serverSystemTitle = ServerSystemTitleFactory.Instance.createServerSystemTitle(meter.LogicalDeviceName);
        }

        public override async Task<AssociationResult> pass3Async()
        {
            try
            {
                Security_Control_Byte SC = new Security_Control_Byte(Key_Set.Unicast, SecurityType.AuthenticationOnly, Security_Suite_Id.Zero, CompressionUse.NoCompression);
                InvocationCounter IC = new InvocationCounter();
                // Post-increment, so IC gets the current value before icCounter moves on.
                IC.SetIC(icCounter++);
                List<byte> T = createCipher(stoc, SC, IC, serverSystemTitle.getServerSystemTitle().sysT);
                List<byte> fstoc = new List<byte>();
                // fstoc holds exactly the encrypted bytes and nothing more. It is then turned into
                // a hex string to be the octet-string value.
                fstoc.AddRange(T);
                string fstocBytes = Contracts.Utility.ConvertToHexStringWithout(fstoc.ToArray());
                byte invokeID = (byte)meter.invokeIdManager.Next(meter.autoClearInvokeId);
                InvokeID_and_priority invokeID_and_priority = new InvokeID_and_priority(invokeID, Service_class.CONFIRMED, Contracts.Enums.Priority.HIGH);
                // Calls method 1 on the class-15 object 0000280000FF. The TLV length passed here
                // is the length of the hex string in characters.
                Action_Request_Normal requestReplyToHls = new Action_Request_Normal(invokeID_and_priority, new Cosem_Method_Descriptor(15, "0000280000FF", 1), new Contracts.TLV(Contracts.Data_Formats.Data.octet_string, (uint)(fstocBytes.Length), fstocBytes));
                var tmp = meter.DedicatedOrGlobal;
                // Switches the meter to GLOBAL only for this exchange and then restores the
                // previous mode. The response is cast to Action_Response_Normal, and a reply of
                // any other type throws into the catch.
                meter.DedicatedOrGlobal = DedicatedOrGlobal.GLOBAL; responseReplyToHls = (Action_Response_Normal)await meter.SendAndReceivePacketAsync(requestReplyToHls); meter.DedicatedOrGlobal = tmp;
                // Returns NotCompleted because acceptance is decided in pass 4, not here.
                return new AssociationResult() { result = AssociationResult.MeterAssociationResult.NotCompleted };
            }
            catch (Exception e)
            {
                return new AssociationResult() { result = AssociationResult.MeterAssociationResult.FailedToMakeAssociation, message = e.Message };
            }
        }
        public override async Task<AssociationResult> pass4Async()
        {
            try
            {
                // Any action result other than success means the meter refused, and this is
                // reported as RejectedByMeter rather than as a failure.
                if (this.responseReplyToHls.single_response.result != Contracts.Enums.Action_Result.success) return new AssociationResult() { result = AssociationResult.MeterAssociationResult.RejectedByMeter };
                string meterFctos = responseReplyToHls.single_response.DataTlv.val.ToString();
                string sysTMeter = meter.systemTitle.sysT;
                // Turns the reply's hex value back into bytes. The first byte is read as a
                // security control byte and the next four as an invocation counter.
                ByteBuffer buf = new ByteBuffer(Contracts.Utility.FillBytesByHexString(meterFctos));
                Security_Control_Byte SC = Security_Control_Byte.readByte(buf.popUInt8());
                InvocationCounter ic = InvocationCounter.fillByBytes(buf.popBytes(4));
                // Whatever buf holds after those pops is taken as the meter's tag. For example, a
                // 21-byte reply leaves 16 bytes (21 − 1 − 4) to compare.
                List<byte> meterHashCtos = buf.bytes;
                List<byte> T = createCipher(ctos, SC, ic, sysTMeter);
                // Compares byte by byte with SequenceEqual. A difference in length or in any byte
                // gives RejectedByMeter.
                if (!meterHashCtos.SequenceEqual(T)) return new AssociationResult() { result = AssociationResult.MeterAssociationResult.RejectedByMeter };

                return new AssociationResult() { result = AssociationResult.MeterAssociationResult.Accepted };
            }
            catch (Exception e)
            {
                return new AssociationResult() { result = AssociationResult.MeterAssociationResult.FailedToMakeAssociation, message = e.Message };
            }
        }
        /// <summary>
        /// Computes the value exchanged in passes 3 and 4: data encrypted with AES-128 in ECB mode,
        /// keyed by LlsPassword.
        /// </summary>
        public List<byte> createCipher(List<byte> data, Security_Control_Byte SC, InvocationCounter ic, string sysTitle)
        {
            try
            {
                List<byte> AK = new List<byte>();

                // Throws when there is no global unicast authentication key or its encryptionKey
                // is null, even though the key used below is LlsPassword. Both pass methods catch
                // this as FailedToMakeAssociation.
                if (meter.meterInfo.AK_GlobalUnicast == null || meter.meterInfo.AK_GlobalUnicast.encryptionKey == null)
                {
                    throw new Exception("Exception in GMAC: Authentication key is null");
                }

                AK.AddRange(data);
                return Aes128.EncryptEcb(AK.ToArray(), meter.meterInfo.LlsPassword.ToArray()).ToList();
            }
            catch (Exception)
            {
                // Rethrows the same exception unchanged, so the calling pass turns its message
                // into the result.
                throw;
            }

        }
        /// <summary>
        /// Blocking twin of pass3Async. It shares icCounter, so calls to either one advance the
        /// same counter.
        /// </summary>
        public override AssociationResult pass3()
        {
            try
            {
                Security_Control_Byte SC = new Security_Control_Byte(Key_Set.Unicast, SecurityType.AuthenticationOnly, Security_Suite_Id.Zero, CompressionUse.NoCompression);
                InvocationCounter IC = new InvocationCounter();
                IC.SetIC(icCounter++);
                List<byte> T = createCipher(stoc, SC, IC, serverSystemTitle.getServerSystemTitle().sysT);
                List<byte> fstoc = new List<byte>();
                fstoc.AddRange(T);
                string fstocBytes = Contracts.Utility.ConvertToHexStringWithout(fstoc.ToArray());
                byte invokeID = (byte)meter.invokeIdManager.Next(meter.autoClearInvokeId);
                InvokeID_and_priority invokeID_and_priority = new InvokeID_and_priority(invokeID, Service_class.CONFIRMED, Contracts.Enums.Priority.HIGH);
                Action_Request_Normal requestReplyToHls = new Action_Request_Normal(invokeID_and_priority, new Cosem_Method_Descriptor(15, "0000280000FF", 1), new Contracts.TLV(Contracts.Data_Formats.Data.octet_string, (uint)(fstocBytes.Length), fstocBytes));
                var tmp = meter.DedicatedOrGlobal;
                // Blocking send, with the same temporary GLOBAL switch and restore as the async
                // form.
                meter.DedicatedOrGlobal = DedicatedOrGlobal.GLOBAL; responseReplyToHls = (Action_Response_Normal)meter.SendAndReceivePacket(requestReplyToHls); meter.DedicatedOrGlobal = tmp;
                return new AssociationResult() { result = AssociationResult.MeterAssociationResult.NotCompleted };
            }
            catch (Exception e)
            {
                return new AssociationResult() { result = AssociationResult.MeterAssociationResult.FailedToMakeAssociation, message = e.Message };
            }
        }

        /// <summary>
        /// Blocking twin of pass4Async. It checks whatever reply the most recent pass 3 stored,
        /// whichever form ran.
        /// </summary>
        public override AssociationResult pass4()
        {
            try
            {
                if (this.responseReplyToHls.single_response.result != Contracts.Enums.Action_Result.success) return new AssociationResult() { result = AssociationResult.MeterAssociationResult.RejectedByMeter };
                string meterFctos = responseReplyToHls.single_response.DataTlv.val.ToString();
                string sysTMeter = meter.systemTitle.sysT;
                ByteBuffer buf = new ByteBuffer(Contracts.Utility.FillBytesByHexString(meterFctos));
                Security_Control_Byte SC = Security_Control_Byte.readByte(buf.popUInt8());
                InvocationCounter ic = InvocationCounter.fillByBytes(buf.popBytes(4));
                List<byte> meterHashCtos = buf.bytes;
                List<byte> T = createCipher(ctos, SC, ic, sysTMeter);
                // Succeeds only when the meter's tag equals the value this side computed from
                // ctos.
                if (!meterHashCtos.SequenceEqual(T)) return new AssociationResult() { result = AssociationResult.MeterAssociationResult.RejectedByMeter };

                return new AssociationResult() { result = AssociationResult.MeterAssociationResult.Accepted };
            }
            catch (Exception e)
            {
                return new AssociationResult() { result = AssociationResult.MeterAssociationResult.FailedToMakeAssociation, message = e.Message };
            }
        }
    }
}
