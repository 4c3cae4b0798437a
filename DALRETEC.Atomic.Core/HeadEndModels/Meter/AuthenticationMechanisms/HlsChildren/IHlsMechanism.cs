/*
 * Base for HLS authentication. process and processAsync run four passes, treat NotCompleted as
 * "continue", and return the first other result or pass4's result. pass1 sends the AARQ with a
 * fresh client challenge ctos and stores the AARE on the meter, and pass2 copies the meter's
 * challenge stoc from that AARE. Subclasses implement passes 3 and 4 using ctos, stoc and meter.
 * The base passes catch their own exceptions and report FailedToMakeAssociation with the message
 * instead of throwing.
 */
using Contracts;
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.AARE;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.HeadEndModels.Meter.AuthenticationMechanisms.HlsChildren
{
    public abstract class IHlsMechanism
    {

        /// <summary>
        /// Random challenge made in pass1; a subclass's pass4 checks the meter's answer against it.
        /// </summary>
        public List<byte> ctos { get; set; }
        /// <summary>
        /// Meter's challenge taken from the AARE in pass2; a subclass's pass3 answers it.
        /// </summary>
        public List<byte> stoc { get; set; }
        public DlmsCosemMeter meter { get; set; }

        /// <summary>
        /// Both bounds are 16, asking GenerateRandom for a fixed 16-byte challenge.
        /// </summary>
        public int ctosMinLen = 16;
        public int ctosMaxLen = 16;

        public IHlsMechanism(DlmsCosemMeter meter)
        {
            this.meter = meter;
        }

        /// <summary>
        /// Short-circuits: if pass1 returns RejectedByMeter, passes 2 to 4 never run and stoc keeps
        /// whatever value it had before.
        /// </summary>
        public async Task<AssociationResult> processAsync(DlmsCosemMeter meter)
        {
            var pass1Res = await pass1Async();
            if (pass1Res.result != AssociationResult.MeterAssociationResult.NotCompleted)
                return pass1Res;
            var pass2Res = await pass2Async();
            if (pass2Res.result != AssociationResult.MeterAssociationResult.NotCompleted)
                return pass2Res;
            var pass3Res = await pass3Async();
            if (pass3Res.result != AssociationResult.MeterAssociationResult.NotCompleted)
                return pass3Res;
            var pass4Res = await pass4Async();
            return pass4Res;
        }

        public virtual async Task<AssociationResult> pass1Async()
        {
            try
            {
                // A new challenge for every attempt, placed in the AARQ before sending so the
                // meter receives it.
                ctos = AuthenticationValue.GenerateRandom(ctosMinLen, ctosMaxLen);
                meter.Aarq.AssociationModel.AuthenticationValue = ctos;
                meter.Aare = (AARE_apdu)await meter.SendAndReceivePacketAsync(meter.Aarq);
                // Any stored release response is cleared once a new AARE has arrived.
                meter.Rlre = null;
                //as Authenticated Correctly
                if (Contracts.Enums.AssociationResultEnum.Accepted != meter.Aare.AssociationResult.AssociationResultEnum)
                {
                    return new AssociationResult() { result = AssociationResult.MeterAssociationResult.RejectedByMeter };
                }

                // An accepted AARE still needs passes 2 to 4, so the association is not complete
                // yet.
                return new AssociationResult { result = AssociationResult.MeterAssociationResult.NotCompleted };
            }
            catch (Exception ex)
            {
                return new AssociationResult { result = AssociationResult.MeterAssociationResult.FailedToMakeAssociation, message = ex.Message };
            }
        }
        /// <summary>
        /// Does synchronous work and wraps it in a completed task. A null AARE or a missing
        /// authentication value throws here and becomes FailedToMakeAssociation.
        /// </summary>
        public virtual Task<AssociationResult> pass2Async()
        {
            try
            {

                stoc = meter.Aare.AuthenticationValue.Value;
                return Task.FromResult(new AssociationResult { result = AssociationResult.MeterAssociationResult.NotCompleted });
            }
            catch (Exception ex)
            {
                return Task.FromResult(new AssociationResult { result = AssociationResult.MeterAssociationResult.FailedToMakeAssociation, message = ex.Message });
            }
        }

        public abstract Task<AssociationResult> pass3Async();


        public abstract Task<AssociationResult> pass4Async();

        /// <summary>
        /// Blocking counterpart of processAsync with the same order and short-circuit.
        /// </summary>
        public AssociationResult process(DlmsCosemMeter meter)
        {
            var pass1Res = pass1();
            if (pass1Res.result != AssociationResult.MeterAssociationResult.NotCompleted)
                return pass1Res;
            var pass2Res = pass2();
            if (pass2Res.result != AssociationResult.MeterAssociationResult.NotCompleted)
                return pass2Res;
            var pass3Res = pass3();
            if (pass3Res.result != AssociationResult.MeterAssociationResult.NotCompleted)
                return pass3Res;
            var pass4Res = pass4();
            return pass4Res;
        }

        /// <summary>
        /// Blocking twin of pass1Async with the same steps.
        /// </summary>
        public virtual AssociationResult pass1()
        {
            try
            {
                ctos = AuthenticationValue.GenerateRandom(ctosMinLen, ctosMaxLen);
                meter.Aarq.AssociationModel.AuthenticationValue = ctos;
                meter.Aare = (AARE_apdu)meter.SendAndReceivePacket(meter.Aarq);
                meter.Rlre = null;
                //as Authenticated Correctly
                if (Contracts.Enums.AssociationResultEnum.Accepted != meter.Aare.AssociationResult.AssociationResultEnum)
                {
                    return new AssociationResult() { result = AssociationResult.MeterAssociationResult.RejectedByMeter };
                }

                return new AssociationResult { result = AssociationResult.MeterAssociationResult.NotCompleted };
            }
            catch (Exception ex)
            {
                return new AssociationResult { result = AssociationResult.MeterAssociationResult.FailedToMakeAssociation, message = ex.Message };
            }
        }
        /// <summary>
        /// Blocking twin of pass2Async.
        /// </summary>
        public virtual AssociationResult pass2()
        {
            try
            {
                stoc = meter.Aare.AuthenticationValue.Value;
                return new AssociationResult { result = AssociationResult.MeterAssociationResult.NotCompleted };
            }
            catch (Exception ex)
            {
                return new AssociationResult { result = AssociationResult.MeterAssociationResult.FailedToMakeAssociation, message = ex.Message };
            }
        }

        public abstract AssociationResult pass3();


        public abstract AssociationResult pass4();
    }
}
