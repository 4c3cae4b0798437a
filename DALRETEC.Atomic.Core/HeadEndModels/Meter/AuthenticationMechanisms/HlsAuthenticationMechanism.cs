/*
 * Prepares a meter's AARQ and RLRQ for a high-level-security association, then hands the meter to
 * the IHlsMechanism given at construction, which runs the exchange and returns the
 * AssociationResult. The async and sync entry points run the same steps in the same order. In
 * dedicated-key mode, the dedicated encryption key is copied into the InitiateRequest. Next the
 * application context name is chosen, the meter's own AARQ adjustments run, and a new RLRQ is
 * built. The meter passed in is kept in the meter property.
 */
using DALRETEC.Atomic.Common;
using static DALRETEC.Atomic.Common.Consts;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.AARE;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren;
using DALRETEC.Atomic.Core.HeadEndModels.Meter.AuthenticationMechanisms.HlsChildren;
using DALRETEC.Atomic.Core.Model;
using System;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.HeadEndModels.Meter.AuthenticationMechanisms
{
    public class HlsAuthenticationMechanism
    {
        /// <summary>
        /// Strategy that receives the fully prepared meter. HlsMechanismFactory is one source of
        /// such instances.
        /// </summary>
        public IHlsMechanism authenticatioMechanism { get; set; }
        public DlmsCosemMeter meter { get; set; }
        public HlsAuthenticationMechanism(IHlsMechanism authenticatioMechanism)
        {
            this.authenticatioMechanism = authenticatioMechanism;
        }
        public virtual async Task<AssociationResult> makeAssociationAsync(DlmsCosemMeter meter,AssociationModel associationModel,bool ciphering)
        {
            this.meter = meter;
            // A null dedicated key aborts with an exception. A missing global key, checked below,
            // instead produces a rejected result.
            if (ConfigurableConsts.dedicatedOrGlobal == DedicatedOrGlobal.DEDICATED)
            {
                if (meter.meterInfo.EK_DedicatedUnicast.encryptionKey == null)
                {
                    throw new Exception("Dedicated encryption key Password must have a valid value");
                }
                meter.Aarq.userInformationAARQ.InitiateRequest.DedicatedKey = meter.meterInfo.EK_DedicatedUnicast.encryptionKey;
            }
            // setApplicationContextName gets the ciphering flag and a check that both global
            // unicast keys are present. A false return yields RejectedByHe before any
            // meter-specific AARQ setup or exchange happens.
            if (!meter.Aarq.AssociationModel.setApplicationContextName(() => ciphering, () => (meter.meterInfo.EK_GlobalUnicast != null && meter.meterInfo.AK_GlobalUnicast != null)))
            {
                return new AssociationResult() { result = AssociationResult.MeterAssociationResult.RejectedByHe, message = "Some Meter key(s) Informations are null in ciphering Mode. please fill in the meter key(s)" };
            }


            // Runs after the context name is set, so meter subclasses adjust the request last. For
            // example, RfMeter sets a 220-byte client PDU size here.
            meter.initializeAarqIfNeeded();

            // A fresh RLRQ is created for every association and given the AARQ's user information,
            // so the release carries the same initiate request.
            meter.Rlrq = new CosemApdus.AcseApduChildren.RLRQ.RLRQ_apdu();
            meter.Rlrq.userInformation = meter.Aarq.userInformationAARQ;
            return await authenticatioMechanism.processAsync(meter);
        }
        /// <summary>
        /// Synchronous twin of makeAssociationAsync. Keep the order of steps identical in both when
        /// changing either.
        /// </summary>
        public virtual AssociationResult makeAssociation(DlmsCosemMeter meter, AssociationModel associationModel, bool ciphering)
        {
            this.meter = meter;
            if (ConfigurableConsts.dedicatedOrGlobal == DedicatedOrGlobal.DEDICATED)
            {
                if (meter.meterInfo.EK_DedicatedUnicast.encryptionKey == null)
                {
                    throw new Exception("Dedicated encryption key Password must have a valid value");
                }
                meter.Aarq.userInformationAARQ.InitiateRequest.DedicatedKey = meter.meterInfo.EK_DedicatedUnicast.encryptionKey;
            }
            if (!meter.Aarq.AssociationModel.setApplicationContextName(() => ciphering, () => (meter.meterInfo.EK_GlobalUnicast != null && meter.meterInfo.AK_GlobalUnicast != null)))
            {
                return new AssociationResult() { result = AssociationResult.MeterAssociationResult.RejectedByHe, message = "Some Meter key(s) Informations are null in ciphering Mode. please fill in the meter key(s)" };
            }


            meter.initializeAarqIfNeeded();

            meter.Rlrq = new CosemApdus.AcseApduChildren.RLRQ.RLRQ_apdu();
            meter.Rlrq.userInformation = meter.Aarq.userInformationAARQ;
            return authenticatioMechanism.process(meter);
        }
    }
}
