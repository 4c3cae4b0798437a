/*
 * A DLMS/COSEM meter variant that reports set-list and action-list support, addresses clients by
 * fixed wrapper numbers, and opens LLS or HLS associations. MakeLlsOrHlsAssociation first checks
 * whether the stored Aarq and Aare already form an accepted association. If not, it turns on the
 * process-wide ciphering flag, resets the unicast invocation counter to zero, and hands the level
 * from specifyAssociationLevel to the base Association. The HLS methods store a management-client
 * Wrapper and an AARQ_HLS on the meter, then run an HlsAuthenticationMechanism built from this
 * meter. Afterwards they replace the invoke-id manager if it has no free ids. Every association
 * path turns exceptions into a FailedToMakeAssociation result.
 */
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.AARQ;
using DALRETEC.Atomic.Core.Model;
using static Contracts.Enums;
using Hes.Models.TransportLayers;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading.Tasks;
using DALRETEC.Atomic.Common;
using static DALRETEC.Atomic.Common.Consts;
using DALRETEC.Atomic.Common.Specifications.Base.Meter;
using DALRETEC.Atomic.Core.HeadEndModels.Meter.AuthenticationMechanisms;
using DALRETEC.Atomic.Core.HeadEndModels.Meter.AuthenticationMechanisms.HlsChildren;
using Contracts;

namespace DALRETEC.Atomic.Core.HeadEndModels.Meter.DlmsCosemMeterChildren
{
    /// <summary>
    /// Same addressing, counter, association and mode rules as SolrifenDlmsMeter, but public. It has no
    /// async MakeLlsOrHlsAssociation override.
    /// </summary>
    public class EAAMeter : DlmsCosemMeter
    {
        /// <summary>
        /// Each constructor passes its transport straight to the base: an accepted socket, a UDP
        /// listener, a name with IP and port, or nothing. The protocol defaults to Wrapper.
        /// </summary>
        public EAAMeter(Socket metersocket, ApplicationProtocol prtcl = ApplicationProtocol.Wrapper)
           : base(metersocket, prtcl)
        {

        }
        public EAAMeter(UdpClient udpListener, ApplicationProtocol prtcl = ApplicationProtocol.Wrapper)
           : base(udpListener, prtcl)
        {

        }
        public EAAMeter(string logicalDevName, IPAddress meterIp, int port, ApplicationProtocol prtcl = ApplicationProtocol.Wrapper)
            : base(logicalDevName, meterIp, port, prtcl)
        {

        }
        public EAAMeter() : base()
        {
        }

    

        /// <summary>
        /// Only set-list and action-list are overridden here; get-list support is whatever the base
        /// reports.
        /// </summary>
        public override bool isSetListEnabled()
        {
            return true;
        }

        public override bool isActionListEnabled()
        {
            return true;
        }

        /// <summary>
        /// Always sets the unicast counter to zero and returns zero; nothing is read from the
        /// meter.
        /// </summary>
        public override uint GetSecurityFrameCounterUnicastKey()
        {
            try
            {
                uint data = 0;

                invocationCounterUniCast.SetIC(data);
                return data;
            }
            catch (Exception ex)
            {
                // The new exception keeps only the inner message text, so the original exception's
                // type and stack trace are not carried along.
                throw new Exception("Security Frame Counter UniCast Reading Problem! " + ex.Message);
            }
        }
        /// <summary>
        /// PUBLIC_CLIENT maps to client 16 and MANAGEMENT_CLIENT to 48, in any letter case. Other
        /// names throw.
        /// </summary>
        public override Wrapper createWrapper(string publicOrmanagementClient,
            string meterName = "", ushort SapOfTheMeter = 1,string additionalInfo= "")
        {

            try
            {
                // ToUpper makes "public_client" and "Public_Client" match alike. For example,
                // createWrapper("management_client", "x", 5) gives Wrapper(1, 48, 5), and
                // meterName and additionalInfo do not change the result. A null name throws here,
                // and the catch rethrows it unchanged.
                if (publicOrmanagementClient.ToUpper() == "PUBLIC_CLIENT")
                    return new Wrapper(1, (ushort)16, SapOfTheMeter);

                if (publicOrmanagementClient.ToUpper() == "MANAGEMENT_CLIENT")
                    return new Wrapper(1, (ushort)48, SapOfTheMeter);

                throw new Exception("Unknown Client");
            }
            catch (Exception)
            {
                throw;
            }

        }
        /// <summary>
        /// Reuses an accepted LLS or HLS association unless forced. Errors come back as a failed
        /// result, not as exceptions.
        /// </summary>
        public override AssociationResult MakeLlsOrHlsAssociation(bool byForce = false)
        {
            try
            {
                // Passing byForce as true skips the reuse check, so a new association is built
                // even when the last one was accepted.
                if (!byForce)
                {
                    if (this.Aarq != null && this.Aare != null)
                    {
                        // This is an exact type comparison, so a subclass of AARQ_LLS or AARQ_HLS
                        // does not count as a match. Any other AARQ kind, or an Aare that was not
                        // accepted, falls through to a new association.
                        if ((this.Aarq.GetType() == typeof(AARQ_LLS) ||
                            this.Aarq.GetType() == typeof(AARQ_HLS)) &&
                            this.Aare.AssociationResult.AssociationResultEnum == AssociationResultEnum.Accepted)
                        {
                            return new AssociationResult { result = AssociationResult.MeterAssociationResult.Accepted };
                        }
                    }
                }
               
                // The mode getter always returns DED, so this always sets the shared global
                // ciphering flag.
                if (this.DedicatedOrGlobal == DedicatedOrGlobal.DEDICATED)
                    ConfigurableConsts.CipheringEnabled = true;

                //read invocation counter
                if (ConfigurableConsts.CipheringEnabled && this.meterInfo.CipheringEnabled)
                {
                    // The effect of this call is to reset invocationCounterUniCast to zero before
                    // the association starts.
                    uint ic = this.GetSecurityFrameCounterUnicastKey();
                }

                // specifyAssociationLevel is not overridden in this class, so the base decides
                // between LLS and HLS.
                return this.Association(this.specifyAssociationLevel());
            }
            catch (Exception ex)
            {
                // Exceptions from every step above, including counter failures, become a failed
                // result that carries only the message.
                return new AssociationResult()
                {
                    result = AssociationResult.MeterAssociationResult.FailedToMakeAssociation,
                    message = ex.Message
                };
            }
        }

        /// <summary>
        /// The getter always returns DED; assignments only reach the base field.
        /// </summary>
        public override DedicatedOrGlobal DedicatedOrGlobal { get => DedicatedOrGlobal.DEDICATED; set => base.DedicatedOrGlobal = value; }



        /// <summary>
        /// Each call fills a new 16-byte array from a cryptographic generator and disposes the
        /// generator afterwards, so every AARQ gets its own challenge.
        /// </summary>
        private static List<byte> createClientChallenge()
        {
            byte[] challenge = new byte[16];
            using (var rng = new RNGCryptoServiceProvider())
                rng.GetBytes(challenge);
            return new List<byte>(challenge);
        }

        /// <summary>
        /// Switches the stored mode to GLO for the HLS exchange and back to DED afterwards. An
        /// exception skips the restore.
        /// </summary>
        public override AssociationResult HighLevelSecurityLn()
        {
            try
            {
                // HLS always goes through the management client (address 48), replacing whatever
                // Wrapper was stored before.
                this.Wrapper = createWrapper("MANAGEMENT_CLIENT", this.LogicalDeviceName.DeviceName, this.Sap, "");

                // The AARQ_HLS is stored on the meter before the exchange, so
                // MakeLlsOrHlsAssociation's reuse check can find it on later calls.
                this.Aarq = new AARQ_HLS(new AssociationModel { AuthenticationType = AuthenticationTypeEnum.HighLevelSecurityLn },
                    ServerSystemTitleFactory.Instance.createServerSystemTitle(this.LogicalDeviceName)
                    .getServerSystemTitle().sysT,
                    createClientChallenge()
                    );

                //make auth mechanism
                IHlsMechanism hlsMechanism = new HlsMechanismFactory().createAuthenticatioMechanism(this);

                //hls auth mechanism
                HlsAuthenticationMechanism authenticationMechanism = new HlsAuthenticationMechanism(hlsMechanism);

                // Because the getter always returns DED, only the stored base value changes to GLO
                // here.
                this.DedicatedOrGlobal = DedicatedOrGlobal.GLOBAL;
                //make association
                AssociationResult result = authenticationMechanism.makeAssociation(this,
                    new AssociationModel(),
                    ConfigurableConsts.CipheringEnabled && this.meterInfo.CipheringEnabled);

                this.DedicatedOrGlobal = DedicatedOrGlobal.DEDICATED;

                // When every invoke id is taken, a fresh manager replaces the old one so later
                // requests can get an id. Otherwise the existing manager and its counters stay.
                if (invokeIdManager.totallyBusy)
                {
                    invokeIdManager = new InvokeIdManager();
                }

                return result;
            }
            catch (Exception ex)
            {
                // A failure anywhere above, including in wrapper or AARQ creation, leaves the
                // Wrapper and Aarq already assigned by then on the meter.
                return new AssociationResult()
                {
                    result = AssociationResult.MeterAssociationResult.FailedToMakeAssociation,
                    message = ex.Message
                };
            }
        }

        /// <summary>
        /// Async HLS with no GLO switch around the exchange.
        /// </summary>
        public override async Task<AssociationResult> HighLevelSecurityLnAsync()
        {
            try
            {

                // Setup matches the sync path: a management-client wrapper, the server system
                // title and a fresh 16-byte challenge.
                this.Wrapper = createWrapper("MANAGEMENT_CLIENT", this.LogicalDeviceName.DeviceName, this.Sap, "");


                this.Aarq = new AARQ_HLS(new AssociationModel { AuthenticationType = AuthenticationTypeEnum.HighLevelSecurityLn },
                    ServerSystemTitleFactory.Instance.createServerSystemTitle(this.LogicalDeviceName)
                    .getServerSystemTitle().sysT,
                    createClientChallenge()
                    );

                //make auth mechanism
                IHlsMechanism hlsMechanism = new HlsMechanismFactory().createAuthenticatioMechanism(this);

                //hls auth mechanism
                HlsAuthenticationMechanism authenticationMechanism = new HlsAuthenticationMechanism(hlsMechanism);

                //make association
                AssociationResult result = await authenticationMechanism.makeAssociationAsync(this, new AssociationModel(),
                    ConfigurableConsts.CipheringEnabled && this.meterInfo.CipheringEnabled);


                // The same invoke-id manager replacement as the sync path, applied after the
                // awaited exchange completes.
                if (invokeIdManager.totallyBusy)
                {
                    invokeIdManager = new InvokeIdManager();
                }

                return result;
            }
            catch (Exception ex)
            {
                return new AssociationResult()
                {
                    result = AssociationResult.MeterAssociationResult.FailedToMakeAssociation,
                    message = ex.Message
                };
            }
        }

    }
}
