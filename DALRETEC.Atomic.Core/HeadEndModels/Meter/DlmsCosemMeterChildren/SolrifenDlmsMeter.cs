/*
 * Adapts the generic DLMS/COSEM meter for one device family. It adds a UDP constructor, enables
 * list Set and Action requests, and maps the public and management clients to fixed wrapper
 * numbers. Association reuses an accepted LLS or HLS association unless forced. Otherwise it sets
 * the shared ConfigurableConsts ciphering flag, resets the unicast invocation counter to zero, and
 * runs the association level the base chooses. The HLS methods send an AARQ with a fresh 16-byte
 * random client challenge and request ciphering only when both the shared flag and the meter info
 * allow it.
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
    internal class SolrifenDlmsMeter : DlmsCosemMeter
    {
        public SolrifenDlmsMeter(Socket metersocket, ApplicationProtocol prtcl = ApplicationProtocol.Wrapper)
           : base(metersocket, prtcl)
        {

        }
        public SolrifenDlmsMeter(UdpClient udpListener, ApplicationProtocol prtcl = ApplicationProtocol.Wrapper)
           : base(udpListener, prtcl)
        {

        }
        public SolrifenDlmsMeter(string logicalDevName, IPAddress meterIp, int port, ApplicationProtocol prtcl = ApplicationProtocol.Wrapper)
            : base(logicalDevName, meterIp, port, prtcl)
        {

        }
        public SolrifenDlmsMeter() : base()
        {
        }

       

        public override bool isSetListEnabled()
        {
            return true;
        }

        public override bool isActionListEnabled()
        {
            return true;
        }

        /// <summary>
        /// No request goes to the meter: invocationCounterUniCast is set to 0 and 0 is returned.
        /// Any failure is rethrown as a plain Exception with a prefixed message; the inner
        /// exception is not attached, only its message.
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
                throw new Exception("Security Frame Counter UniCast Reading Problem! " + ex.Message);
            }
        }
        /// <summary>
        /// The client name is matched case-insensitively through ToUpper. PUBLIC_CLIENT gives 16
        /// and MANAGEMENT_CLIENT gives 48 as the second Wrapper argument, always with 1 first and
        /// the caller's SAP third. meterName and additionalInfo are ignored. Any other name throws
        /// "Unknown Client", and a null name throws a NullReferenceException.
        /// </summary>
        public override Wrapper createWrapper(string publicOrmanagementClient,
            string meterName = "", ushort SapOfTheMeter = 1,string additionalInfo= "")
        {

            try
            {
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
        /// When not forced, it returns Accepted without contacting the meter if the stored AARQ is
        /// exactly AARQ_LLS or AARQ_HLS and the stored AARE says Accepted; because the type checks
        /// are exact, subclasses do not count. Failures become FailedToMakeAssociation results.
        /// </summary>
        public override AssociationResult MakeLlsOrHlsAssociation(bool byForce = false)
        {
            try
            {
                if (!byForce)
                {
                    if (this.Aarq != null && this.Aare != null)
                    {
                        if ((this.Aarq.GetType() == typeof(AARQ_LLS) ||
                            this.Aarq.GetType() == typeof(AARQ_HLS)) &&
                            this.Aare.AssociationResult.AssociationResultEnum == AssociationResultEnum.Accepted)
                        {
                            return new AssociationResult { result = AssociationResult.MeterAssociationResult.Accepted };
                        }
                    }
                }
               
                // The DedicatedOrGlobal getter below always returns DEDICATED, so every call that
                // gets this far sets the shared ConfigurableConsts.CipheringEnabled to true.
                if (this.DedicatedOrGlobal == DedicatedOrGlobal.DEDICATED)
                    ConfigurableConsts.CipheringEnabled = true;

                //read invocation counter
                if (ConfigurableConsts.CipheringEnabled && this.meterInfo.CipheringEnabled)
                {
                    // Resets the unicast invocation counter to 0 before the association; see
                    // GetSecurityFrameCounterUnicastKey.
                    uint ic = this.GetSecurityFrameCounterUnicastKey();
                }

                return Association(this.specifyAssociationLevel());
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

        /// <summary>
        /// Async twin of MakeLlsOrHlsAssociation, with the same reuse check and flag changes; only
        /// the final step awaits AssociationAsync.
        /// </summary>
        public override async Task<AssociationResult> MakeLlsOrHlsAssociationAsync(bool byForce = false)
        {
            try
            {
                if (!byForce)
                {
                    if (this.Aarq != null && this.Aare != null)
                    {
                        if ((this.Aarq.GetType() == typeof(AARQ_LLS) ||
                            this.Aarq.GetType() == typeof(AARQ_HLS)) &&
                            this.Aare.AssociationResult.AssociationResultEnum == AssociationResultEnum.Accepted)
                        {
                            return new AssociationResult { result = AssociationResult.MeterAssociationResult.Accepted };
                        }
                    }
                }

                if (this.DedicatedOrGlobal == DedicatedOrGlobal.DEDICATED)
                    ConfigurableConsts.CipheringEnabled = true;

                //read invocation counter
                if (ConfigurableConsts.CipheringEnabled && this.meterInfo.CipheringEnabled)
                {
                    uint fcUni =this.GetSecurityFrameCounterUnicastKey();
                }

                return await AssociationAsync(this.specifyAssociationLevel());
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

        /// <summary>
        /// The getter ignores the stored value and always reports DEDICATED. The setter still
        /// writes the base property, so code reading base.DedicatedOrGlobal can see a different
        /// value from this property.
        /// </summary>
        public override DedicatedOrGlobal DedicatedOrGlobal { get => DedicatedOrGlobal.DEDICATED; set => base.DedicatedOrGlobal = value; }


        /// <summary>
        /// Fills 16 bytes from the cryptographic random generator, giving a new client challenge
        /// for every AARQ; the provider is disposed right after use.
        /// </summary>
        private static List<byte> createClientChallenge()
        {
            byte[] challenge = new byte[16];
            using (var rng = new RNGCryptoServiceProvider())
                rng.GetBytes(challenge);
            return new List<byte>(challenge);
        }

        /// <summary>
        /// Sets DedicatedOrGlobal to GLOBAL around makeAssociation and back afterwards; because the
        /// getter always returns DEDICATED, only the value stored in the base changes. Ciphering is
        /// requested only when both ConfigurableConsts.CipheringEnabled and
        /// meterInfo.CipheringEnabled are true.
        /// </summary>
        public override AssociationResult HighLevelSecurityLn()
        {
            try
            {

                this.Wrapper = createWrapper("MANAGEMENT_CLIENT", this.LogicalDeviceName.DeviceName, this.Sap, "");


                // The third argument supplies the client challenge directly: a new random 16 bytes
                // on each call.
                this.Aarq = new AARQ_HLS(new AssociationModel { AuthenticationType = AuthenticationTypeEnum.HighLevelSecurityLn },
                    ServerSystemTitleFactory.Instance.createServerSystemTitle(this.LogicalDeviceName)
                    .getServerSystemTitle().sysT,
                    createClientChallenge()
                    );



                //make auth mechanism
                IHlsMechanism hlsMechanism = new HlsMechanismFactory().createAuthenticatioMechanism(this);

                //hls auth mechanism
                HlsAuthenticationMechanism authenticationMechanism = new HlsAuthenticationMechanism(hlsMechanism);

                this.DedicatedOrGlobal = DedicatedOrGlobal.GLOBAL;
                //make association
                AssociationResult result = authenticationMechanism.makeAssociation(this,
                    new AssociationModel(),
                    ConfigurableConsts.CipheringEnabled && this.meterInfo.CipheringEnabled);
                // Runs only when makeAssociation returns normally; an exception skips it and
                // leaves the base value at GLOBAL.
                this.DedicatedOrGlobal = DedicatedOrGlobal.DEDICATED;


                // When every invoke id is marked busy, a fresh InvokeIdManager replaces the
                // current one.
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

        /// <summary>
        /// Unlike the synchronous version, this path does not toggle DedicatedOrGlobal. Ciphering
        /// again requires both flags, and any exception becomes a FailedToMakeAssociation result
        /// with the exception message.
        /// </summary>
        public override async Task<AssociationResult> HighLevelSecurityLnAsync()
        {
            try
            {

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
