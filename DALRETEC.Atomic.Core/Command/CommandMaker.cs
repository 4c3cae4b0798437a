/*
 * Serialises outgoing APDUs into bytes for one meter, ciphering them when the meter's association
 * uses a ciphered application context. GetByteList(APDU) dispatches on the runtime type to the
 * xDLMS or ACSE overload. The ACSE overload then dispatches on the tag to the AARQ or RLRQ
 * overload. Every ciphering path reads the meter's current Aarq, keys, invocation counter and
 * system title at call time. So the meter's association must be set before any xDLMS, AARQ or RLRQ
 * packet is built. A static toMeterHex builds a log record from an already built APDU.
 */
using DALRETEC.Atomic.Core.DataConcentratorSpecific_Packets;
using System;
using System.Collections.Generic;
using DALRETEC.Atomic.Common.Specifications.Base.Meter;
using DALRETEC.Atomic.Ciphering.Model;
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.AARQ;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.AARE;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren;
using static DALRETEC.Atomic.Common.Consts;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.RLRQ;
using Contracts;
using static Contracts.Enums;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Common.Logger.Models;
using DALRETEC.Atomic.Core.EncryptDecryptManager;
using DALRETEC.Atomic.Common;

namespace DALRETEC.Atomic.Core.Command
{
    public class CommandMaker
    {
        /// <summary>
        /// Supplies the association context, keys, invocation counter and logical device name used
        /// for every packet.
        /// </summary>
        DlmsCosemMeter meter;
        public CommandMaker(DlmsCosemMeter meter)
        {
            this.meter = meter;
        }
        /// <summary>
        /// Subclasses count as their base kind, so any xDLMS or ACSE descendant takes the matching
        /// overload. A type matching none of the three branches throws "Unknown sending packet".
        /// </summary>
        public List<byte> GetByteList(APDU packet)
        {
            try
            {
                if (packet.GetType().IsSubclassOf(typeof(XDLMS_APDU)) || packet.GetType() == typeof(XDLMS_APDU))
                    return GetByteList((XDLMS_APDU)packet);
                else if (packet.GetType().IsSubclassOf(typeof(ACSE_APDU)) || packet.GetType() == typeof(ACSE_APDU))
                    return GetByteList((ACSE_APDU)packet);
                else if (packet.GetType().IsSubclassOf(typeof(LyDc12CheckStatusReqApdu)) || packet.GetType() == typeof(LyDc12CheckStatusReqApdu))
                {
                    // Check-status requests are never ciphered and serialise themselves.
                    return packet.toByteList();
                }
                else
                    throw new Exception("Unknown sending packet");
            }
            catch (Exception)
            {

                throw;
            }
        }
        public List<byte> GetByteList(XDLMS_APDU xdlms)
        {
            try
            {
                List<byte> bytes = new List<byte>();
                // The context name is read again for each branch. A context that is neither value
                // returns an empty list.
                if (meter.Aarq.AssociationModel.getApplicationContextName() == ApplicationContextNameEnum.Logical_Name_Referencing_No_Ciphering)
                {
                    bytes.AddRange(xdlms.toByteList()); //Without Ciphering
                }
                else if (meter.Aarq.AssociationModel.getApplicationContextName() == ApplicationContextNameEnum.Logical_Name_Referencing_With_Ciphering)
                {
                    List<byte> cipheredData;
                    // Both branches use the global authentication key. Only the encryption key
                    // differs: global unicast or dedicated unicast.
                    if (ConfigurableConsts.dedicatedOrGlobal == Common.Consts.DedicatedOrGlobal.GLOBAL)
                        cipheredData = AES_GCM_Encryption_Manager.Encrypt(xdlms, meter.invocationCounterUniCast
                            , Ciphering.Model.EnumsKeyManagement.SecurityType.AuthenticatedEncryption
                            , meter.meterInfo.EK_GlobalUnicast, meter.meterInfo.AK_GlobalUnicast
                            , ServerSystemTitleFactory.Instance.createServerSystemTitle(meter.LogicalDeviceName)); //Cosem CiphetingData
                    else
                        cipheredData = AES_GCM_Encryption_Manager.Encrypt(xdlms, meter.invocationCounterUniCast
                                        , Ciphering.Model.EnumsKeyManagement.SecurityType.AuthenticatedEncryption
                                        , meter.meterInfo.EK_DedicatedUnicast, meter.meterInfo.AK_GlobalUnicast
                                        , ServerSystemTitleFactory.Instance.createServerSystemTitle(meter.LogicalDeviceName));

                    // The whole xDLMS APDU is replaced by its ciphered form.
                    bytes.AddRange(cipheredData);
                }
                return bytes;
            }
            catch (Exception)
            {
                // A null Aarq makes the context lookup throw. That failure is reported as the
                // association having been closed by another thread. Any other failure is rethrown
                // unchanged.
                if (meter.Aarq == null) throw new Exception("Association forcably closed by HE by another thread");
                else throw;
            }
        }

        /// <summary>
        /// Only RLRQ and AARQ tags are handled. Other ACSE tags fall through to null, and
        /// GetByteList(APDU) passes that null on to its caller.
        /// </summary>
        public List<byte> GetByteList(ACSE_APDU acse_apdu)
        {
            switch (acse_apdu.tag)
            {
                case TAG.RLRQ_apdu:
                    return GetByteList((RLRQ_apdu)acse_apdu);
                case TAG.AARQ_apdu:
                    return GetByteList((AARQ_apdu)acse_apdu);
                default:
                    break;
            }
            return null;
        }
        /// <summary>
        /// USes Global Key Only
        /// </summary>
        /// <param name="aarq">Un-Encrypted one</param>
        /// <returns></returns>
        public List<byte> GetByteList(AARQ_apdu aarq)
        {
            // Only the InitiateRequest inside the user information is ciphered. The AARQ is then
            // serialised with that ciphered block in place of the plain one. Keys are always the
            // global unicast pair.
            List<byte> bytes = new List<byte>();
            if (this.meter.Aarq.AssociationModel.getApplicationContextName() == ApplicationContextNameEnum.Logical_Name_Referencing_No_Ciphering)
            {
                bytes.AddRange(aarq.toByteList());
            }
            else if (this.meter.Aarq.AssociationModel.getApplicationContextName() == ApplicationContextNameEnum.Logical_Name_Referencing_With_Ciphering)
            {
                List<byte> cipheredData = AES_GCM_Encryption_Manager.Encrypt(aarq.userInformationAARQ.InitiateRequest, this.meter.invocationCounterUniCast,
                                    Ciphering.Model.EnumsKeyManagement.SecurityType.AuthenticatedEncryption
                                    , this.meter.meterInfo.EK_GlobalUnicast, this.meter.meterInfo.AK_GlobalUnicast
                                    , ServerSystemTitleFactory.Instance.createServerSystemTitle(this.meter.LogicalDeviceName));

                bytes.AddRange(aarq.toByteList(cipheredData));
            }
            return bytes;
        }
        public List<byte> GetByteList(RLRQ_apdu rlrq_apdu)
        {
            List<byte> bytes = new List<byte>();
            // Follows the same rules as the AARQ overload: plain serialisation, or the
            // InitiateRequest in the user information ciphered with global keys. Any other context
            // yields an empty list.
            if (this.meter.Aarq.AssociationModel.getApplicationContextName() == ApplicationContextNameEnum.Logical_Name_Referencing_No_Ciphering)
            {
                bytes.AddRange(rlrq_apdu.toByteList());
            }
            else if (this.meter.Aarq.AssociationModel.getApplicationContextName() == ApplicationContextNameEnum.Logical_Name_Referencing_With_Ciphering)
            {
                List<byte> cipheredData = AES_GCM_Encryption_Manager.Encrypt(rlrq_apdu.userInformation.InitiateRequest, this.meter.invocationCounterUniCast,
                                    Ciphering.Model.EnumsKeyManagement.SecurityType.AuthenticatedEncryption
                                    , this.meter.meterInfo.EK_GlobalUnicast, this.meter.meterInfo.AK_GlobalUnicast
                                    , ServerSystemTitleFactory.Instance.createServerSystemTitle(this.meter.LogicalDeviceName));

                bytes.AddRange(rlrq_apdu.toByteList(cipheredData));
            }
            return bytes;
        }

        /// <summary>
        /// Unlike CommandHex.toMeterHex, the type comes from the APDU tag and the invoke id from
        /// InvokeIdManager, not from parsing the hex. The invoke id is cast to short.
        /// </summary>
        public static MeterHex toMeterHex(APDU apdu, string hex, bool ClientToServer, string CosemLogicalDevName, string ip)
        {
            try
            {
                return new MeterHex()
                {
                    ClientToServer = ClientToServer,
                    CosemLogicalDeviceName = CosemLogicalDevName,
                    Ip = ip,
                    dateTime = DateTime.Now,
                    ApduType = apdu.tag.ToString(),
                    Hex = hex,
                    InvokeID = (short)InvokeIdManager.getInvokeID(apdu)
                };
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
