/*
 * Drives a DLMS/COSEM meter whose logical device name is built locally from meterExtractedSerial,
 * without a round trip to the meter. The handshake builds that name, registers the meter in
 * SoldaRoMeters (Dispose removes it again), then hands over to the base handshake.
 * MakeLlsOrHlsAssociation(Async) is the entry for associations: when ciphering is on, it opens a
 * low-level association with meterInfo.CipheringEnabled cleared, calls
 * GetSecurityFrameCounterUnicastKey, releases it, then opens a high-level association with a
 * 16-byte challenge. Each step has a sync and an async twin doing the same sequence on the shared
 * Aarq, Aare, Rlrq, Wrapper and invokeIdManager state.
 */
using DALRETEC.Atomic.Ciphering.Model.Keys;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.AARE;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.AARQ;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.RLRQ;
using DALRETEC.Atomic.Core.HeadEndModels.Meter.AuthenticationMechanisms;
using DALRETEC.Atomic.Core.HeadEndModels.Meter.AuthenticationMechanisms.HlsChildren;
using DALRETEC.Atomic.Core.HeadEndModels.Meters;
using DALRETEC.Atomic.Core.Model;
using DALRETEC.Atomic.Common.Specifications.Base.Meter;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using DALRETEC.Atomic.Ciphering.Model;
using static DALRETEC.Atomic.Common.Consts;
using static Contracts.Enums;
using Contracts;

namespace DALRETEC.Atomic.Core.HeadEndModels.Meter.DlmsCosemMeterChildren
{
    public class OldHxeMeter : DlmsCosemMeter
    {
        /// <summary>
        /// Must be set before firstHandShake or GetMrid, because GetMrid builds LogicalDeviceName
        /// from it and every association request derives its server system title from that name.
        /// </summary>
        public string meterExtractedSerial { get; set; } = null!;

        /// <summary>
        /// Wraps a socket supplied by the caller; the application protocol defaults to Wrapper, as
        /// in the other constructor.
        /// </summary>
        public OldHxeMeter(Socket metersocket, ApplicationProtocol prtcl = ApplicationProtocol.Wrapper) : base(metersocket, prtcl)
        {
        }

        /// <summary>
        /// Targets the meter by logical device name, IP address and port.
        /// </summary>
        public OldHxeMeter(string logicalDevName, IPAddress meterIp, int port, ApplicationProtocol prtcl = ApplicationProtocol.Wrapper) : base(logicalDevName, meterIp, port, prtcl)
        {
        }

        public OldHxeMeter() { }

        /// <summary>
        /// The stream argument is not passed on: the base handshake always receives null here.
        /// </summary>
        public override async Task<DlmsCosemMeter> firstHandShake(MemoryStream? stream = null)
        {
            try
            {
                // Called for its side effect of assigning LogicalDeviceName; the returned value is
                // not used further in this method.
                var logicalDevName = await GetMrid();
                // Registration happens before the base handshake, so the meter is already in
                // SoldaRoMeters while that handshake runs, and it stays there if the handshake
                // throws until Dispose is called.
                SoldaRoMeters.instance.add(this);
                return await base.firstHandShake(null);
            }
            catch (Exception)
            {
                // Rethrows unchanged, keeping the original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Completes synchronously and replaces LogicalDeviceName on every call, so changing
        /// meterExtractedSerial takes effect on the next call.
        /// </summary>
        public override Task<COSEMLogicalDeviceName> GetMrid()
        {
            LogicalDeviceName = new Common.Specifications.Base.Meter.LogicalDeviceNameChildren.OldHxeDeviceName(meterExtractedSerial);
            return Task.FromResult<COSEMLogicalDeviceName>(this.LogicalDeviceName);
        }

        public async override Task<AssociationResult> MakeLlsOrHlsAssociationAsync(bool byForce = false)
        {
            try
            {
                // Skipped when byForce is true. Otherwise an existing association is reused only
                // if the AARQ's exact runtime type is AARQ_LLS or AARQ_HLS (a subclass fails the
                // check) and the stored AARE was accepted.
                if (!byForce)
                    if (Aarq != null && Aare != null)
                        if (Aarq.GetType() == typeof(AARQ_LLS) || Aarq.GetType() == typeof(AARQ_HLS))
                            if (Aare.AssociationResult.AssociationResultEnum == AssociationResultEnum.Accepted)
                                return new AssociationResult() { result = AssociationResult.MeterAssociationResult.Accepted };
                // In dedicated mode this sets the process-wide configuration flag, not
                // meterInfo.CipheringEnabled, which alone decides whether the public association
                // step below runs.
                if (Common.ConfigurableConsts.dedicatedOrGlobal == DedicatedOrGlobal.DEDICATED)
                    Common.ConfigurableConsts.CipheringEnabled = true;
                if (meterInfo.CipheringEnabled)
                {
                    // Cleared only for the public association, and set again whatever its
                    // result, so a rejected or failed one leaves the meter ciphered.
                    meterInfo.CipheringEnabled = false;
                    var publicAssociationResult = await AssociationAsync(AuthenticationTypeEnum.LowLevelSecurityLn);
                    meterInfo.CipheringEnabled = true;
                    if (publicAssociationResult.result != AssociationResult.MeterAssociationResult.Accepted) return publicAssociationResult;

                    // This call runs while the public association is still open, so it must stay
                    // between the accepted check and the release.
                    var fcUni = await GetSecurityFrameCounterUnicastKeyAsync();


                    // The public association is released before the high-level one is requested.
                    await ReleaseAssociationAsync();
                }
                // Reached directly when meterInfo.CipheringEnabled is false;
                // HighLevelSecurityLnAsync then rejects on the HE side because its meterInfo check
                // requires ciphering.
                return await AssociationAsync(AuthenticationTypeEnum.HighLevelSecurityLn);
            }
            catch (Exception ex)
            {
                // Any exception, including one from the key or system-title lookups, becomes
                // FailedToMakeAssociation carrying the exception message.
                return new AssociationResult() { result = AssociationResult.MeterAssociationResult.FailedToMakeAssociation, message = ex.Message };
            }
        }

        /// <summary>
        /// Synchronous twin of MakeLlsOrHlsAssociationAsync; the same reuse check, flag toggling
        /// and step order apply.
        /// </summary>
        public override AssociationResult MakeLlsOrHlsAssociation(bool byForce = false)
        {
            try
            {
                if (!byForce)
                    if (Aarq != null && Aare != null)
                        if (Aarq.GetType() == typeof(AARQ_LLS) || Aarq.GetType() == typeof(AARQ_HLS))
                            if (Aare.AssociationResult.AssociationResultEnum == AssociationResultEnum.Accepted)
                                return new AssociationResult() { result = AssociationResult.MeterAssociationResult.Accepted };
                if (Common.ConfigurableConsts.dedicatedOrGlobal == DedicatedOrGlobal.DEDICATED)
                    Common.ConfigurableConsts.CipheringEnabled = true;
                if (meterInfo.CipheringEnabled)
                {
                    // Cleared only for the public association and restored before the result is
                    // checked, as in the async version.
                    meterInfo.CipheringEnabled = false;
                    AssociationResult publicAssociationResult = Association(AuthenticationTypeEnum.LowLevelSecurityLn);
                    meterInfo.CipheringEnabled = true;
                    if (publicAssociationResult.result != AssociationResult.MeterAssociationResult.Accepted) return publicAssociationResult;

                    var fcUni = GetSecurityFrameCounterUnicastKey();


                    ReleaseAssociation();
                }
                return Association(AuthenticationTypeEnum.HighLevelSecurityLn);
            }
            catch (Exception ex)
            {
                return new AssociationResult() { result = AssociationResult.MeterAssociationResult.FailedToMakeAssociation, message = ex.Message };
            }
        }

        /// <summary>
        /// Has no try/catch, so exceptions reach the caller; MakeLlsOrHlsAssociationAsync turns
        /// them into FailedToMakeAssociation.
        /// </summary>
        public override async Task<AssociationResult> LowLevelSecurityLnAssociationAsync()
        {
            // The wrapper is rebuilt on each association attempt from the current
            // LogicalDeviceName and Sap.
            Wrapper = createWrapper("MANAGEMENT_CLIENT", LogicalDeviceName.DeviceName, Sap, "");
            // The request carries meterInfo.LlsPassword as its authentication value;
            // LogicalDeviceName must already be set for the system-title lookup.
            Aarq = new AARQ_LLS(new AssociationModel()
            {
                AuthenticationType = AuthenticationTypeEnum.LowLevelSecurityLn,
                AuthenticationValue = meterInfo.LlsPassword
            },
                ServerSystemTitleFactory.Instance.createServerSystemTitle(LogicalDeviceName).getServerSystemTitle().sysT);

            if (Common.ConfigurableConsts.dedicatedOrGlobal == DedicatedOrGlobal.DEDICATED)
            {
                // In dedicated mode EK_DedicatedUnicast must be non-null; otherwise this line
                // throws a NullReferenceException.
                Aarq.userInformationAARQ.InitiateRequest.DedicatedKey = meterInfo.EK_DedicatedUnicast.encryptionKey;
            }

            // The two delegates pass the ciphering flag and whether both global unicast keys
            // exist; a false return stops here with RejectedByHe, and nothing is sent.
            if (!Aarq.AssociationModel.setApplicationContextName(() => meterInfo.CipheringEnabled, () => meterInfo.EK_GlobalUnicast != null && meterInfo.AK_GlobalUnicast != null))
                return new AssociationResult() { result = AssociationResult.MeterAssociationResult.RejectedByHe, message = "Some Meter key(s) Informations are null in ciphering Mode. please fill in the meter key(s)" };
            initializeAarqIfNeeded();


            // The release request reuses the AARQ's user information, so a later release carries
            // the same initiate request.
            Rlrq = new RLRQ_apdu() { userInformation = Aarq.userInformationAARQ };

            // A direct cast: a response of another APDU type throws InvalidCastException, and a
            // null response throws at the result check below.
            Aare = (AARE_apdu?)await SendAndReceivePacketAsync(Aarq);
            // Clearing Rlre marks that the new association has not yet been released.
            Rlre = null;

            if (Aare.AssociationResult.AssociationResultEnum == AssociationResultEnum.Accepted)
            {
                // Once every invoke ID is in use, an accepted association starts with a fresh
                // manager.
                if (invokeIdManager.totallyBusy)
                {
                    invokeIdManager = new InvokeIdManager();
                }

                return new AssociationResult() { result = AssociationResult.MeterAssociationResult.Accepted };
            }
            else return new AssociationResult() { result = AssociationResult.MeterAssociationResult.RejectedByMeter };

        }


        /// <summary>
        /// Synchronous twin of LowLevelSecurityLnAssociationAsync with the same steps and the same
        /// null and cast behaviour.
        /// </summary>
        public override AssociationResult LowLevelSecurityLnAssociation()
        {
            Wrapper = createWrapper("MANAGEMENT_CLIENT", LogicalDeviceName.DeviceName, Sap, "");
            Aarq = new AARQ_LLS(new AssociationModel()
            {
                AuthenticationType = AuthenticationTypeEnum.LowLevelSecurityLn,
                AuthenticationValue = meterInfo.LlsPassword
            },
                ServerSystemTitleFactory.Instance.createServerSystemTitle(LogicalDeviceName).getServerSystemTitle().sysT);

            if (Common.ConfigurableConsts.dedicatedOrGlobal == DedicatedOrGlobal.DEDICATED)
            {
                Aarq.userInformationAARQ.InitiateRequest.DedicatedKey = meterInfo.EK_DedicatedUnicast.encryptionKey;
            }

            if (!Aarq.AssociationModel.setApplicationContextName(() => meterInfo.CipheringEnabled, () => meterInfo.EK_GlobalUnicast != null && meterInfo.AK_GlobalUnicast != null))
                return new AssociationResult() { result = AssociationResult.MeterAssociationResult.RejectedByHe, message = "Some Meter key(s) Informations are null in ciphering Mode. please fill in the meter key(s)" };
            initializeAarqIfNeeded();


            Rlrq = new RLRQ_apdu() { userInformation = Aarq.userInformationAARQ };

            Aare = (AARE_apdu?)SendAndReceivePacket(Aarq);
            Rlre = null;

            if (Aare.AssociationResult.AssociationResultEnum == AssociationResultEnum.Accepted)
            {
                if (invokeIdManager.totallyBusy)
                {
                    invokeIdManager = new InvokeIdManager();
                }
                return new AssociationResult() { result = AssociationResult.MeterAssociationResult.Accepted };
            }
            else return new AssociationResult() { result = AssociationResult.MeterAssociationResult.RejectedByMeter };
        }

        /// <summary>
        /// Exceptions are caught here, unlike the low-level variant, and returned as
        /// FailedToMakeAssociation.
        /// </summary>
        public override async Task<AssociationResult> HighLevelSecurityLnAsync()
        {
            try
            {
                Wrapper = createWrapper("MANAGEMENT_CLIENT", LogicalDeviceName.DeviceName, Sap, "");
                // No authentication value is set on this request, unlike the low-level one.
                Aarq = new AARQ_HLS(new AssociationModel()
                {
                    AuthenticationType = AuthenticationTypeEnum.HighLevelSecurityLn,
                },
                   ServerSystemTitleFactory.Instance.createServerSystemTitle(LogicalDeviceName).getServerSystemTitle().sysT);


                IHlsMechanism hlsMechanism = new HlsMechanismFactory().createAuthenticatioMechanism(this);

                // Min and max are equal, so the client-to-server challenge length is fixed at 16
                // bytes.
                hlsMechanism.ctosMinLen = 16;
                hlsMechanism.ctosMaxLen = 16;

                HlsAuthenticationMechanism hlsAuthenticationMechanism = new HlsAuthenticationMechanism(hlsMechanism);

                // The check runs after Wrapper and Aarq have already been replaced, so a rejection
                // here still leaves Aarq as an AARQ_HLS.
                if (!checkMeterinfoForHLS())
                    return new AssociationResult() { result = AssociationResult.MeterAssociationResult.RejectedByHe, message = "check whether ciphering enabled is false or some ciphering keys of the meter is null" };

                // The mechanism receives this meter, an empty AssociationModel and true; the
                // request exchange and its result come from the mechanism.
                var result = await hlsAuthenticationMechanism.makeAssociationAsync(this, new AssociationModel(), true);


                // As in the low-level path, a totally busy invoke ID manager is replaced once the
                // association attempt returns.
                if (invokeIdManager.totallyBusy)
                {
                    invokeIdManager = new InvokeIdManager();
                }

                return result;
            }
            catch (Exception ex)
            {
                return new AssociationResult() { result = AssociationResult.MeterAssociationResult.FailedToMakeAssociation, message = ex.Message };
            }
        }

        /// <summary>
        /// Synchronous twin of HighLevelSecurityLnAsync.
        /// </summary>
        public override AssociationResult HighLevelSecurityLn()
        {
            try
            {
                Wrapper = createWrapper("MANAGEMENT_CLIENT", LogicalDeviceName.DeviceName, Sap, "");
                Aarq = new AARQ_HLS(new AssociationModel()
                {
                    AuthenticationType = AuthenticationTypeEnum.HighLevelSecurityLn,
                },
                    ServerSystemTitleFactory.Instance.createServerSystemTitle(LogicalDeviceName).getServerSystemTitle().sysT);


                IHlsMechanism hlsMechanism = new HlsMechanismFactory().createAuthenticatioMechanism(this);

                hlsMechanism.ctosMinLen = 16;
                hlsMechanism.ctosMaxLen = 16;

                HlsAuthenticationMechanism hlsAuthenticationMechanism = new HlsAuthenticationMechanism(hlsMechanism);
                if (!checkMeterinfoForHLS())
                    return new AssociationResult() { result = AssociationResult.MeterAssociationResult.RejectedByHe, message = "check whether ciphering enabled is false or some ciphering keys of the meter is null" };

                var result = hlsAuthenticationMechanism.makeAssociation(this, new AssociationModel(), true);


                if (invokeIdManager.totallyBusy)
                {
                    invokeIdManager = new InvokeIdManager();
                }

                return result;
            }
            catch (Exception ex)
            {
                return new AssociationResult() { result = AssociationResult.MeterAssociationResult.FailedToMakeAssociation, message = ex.Message };
            }
        }

        /// <summary>
        /// Requires ciphering to be on and the global unicast authentication key to be present; the
        /// encryption key is not checked here.
        /// </summary>
        private bool checkMeterinfoForHLS()
        {
            if (meterInfo.CipheringEnabled == false ||
                meterInfo.AK_GlobalUnicast == null)
                return false;
            return true;
        }

        public override void Dispose()
        {
            // Removing the meter before the base disposal undoes the registration made in
            // firstHandShake.
            SoldaRoMeters.instance.remove(this);
            base.Dispose();
        }

        public override List<APDU_TAG> skippingApdus()
        {
            // confirmedServiceError is placed ahead of the base class's tags in the returned list.
            var tempList = new List<APDU_TAG>() { APDU_TAG.confirmedServiceError, APDU_TAG.confirmedServiceError };
            tempList.AddRange(base.skippingApdus());
            return tempList;
        }

        /// <summary>
        /// Always reports 220, whatever the connection or the association negotiated.
        /// </summary>
        public override ushort ServerMaxReceivePduSize { get { return 220; } }
    }
}
