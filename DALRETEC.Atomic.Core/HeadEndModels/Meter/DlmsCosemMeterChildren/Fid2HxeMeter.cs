/*
 * Adapts the generic DLMS/COSEM meter for one device family that always uses high level security
 * with logical name referencing. Before each exchange, the send methods read any bytes already
 * waiting on the connection into the protocol layer, and only then send the request. The HLS
 * association methods build a management-client wrapper, an HLS AARQ carrying the server system
 * title, and an HLS mechanism whose ctos length is fixed at 16. They then check the global unicast
 * key and hand off to HlsAuthenticationMechanism. The synchronous and async paths follow the same
 * steps.
 */
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.AARQ;
using DALRETEC.Atomic.Core.Model;
using static Contracts.Enums;
using Hes.Models.TransportLayers;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using DALRETEC.Atomic.Common;
using static DALRETEC.Atomic.Common.Consts;
using DALRETEC.Atomic.Common.Specifications.Base.Meter;
using DALRETEC.Atomic.Core.HeadEndModels.Meter.AuthenticationMechanisms;
using DALRETEC.Atomic.Core.HeadEndModels.Meter.AuthenticationMechanisms.HlsChildren;
using Contracts;

namespace DALRETEC.Atomic.Core.HeadEndModels.Meter.DlmsCosemMeterChildren
{
    public class Fid2HxeMeter : DlmsCosemMeter
    {
        public Fid2HxeMeter(Socket metersocket, ApplicationProtocol prtcl = ApplicationProtocol.Wrapper)
           : base(metersocket, prtcl)
        {

        }

        public Fid2HxeMeter(string logicalDevName, IPAddress meterIp, int port, ApplicationProtocol prtcl = ApplicationProtocol.Wrapper)
            : base(logicalDevName, meterIp, port, prtcl)
        {

        }
        public Fid2HxeMeter() : base()
        {
        }

      
        /// <summary>
        /// Same two steps as the synchronous version below: pull leftover data into the protocol's
        /// byte list, then send and await the reply. ConManager must be set, because its check runs
        /// first.
        /// </summary>
        public override async Task<APDU> SendAndReceivePacketAsync(APDU sendingPacket)
        {
            try
            {
                if (this.ConManager.isDataAvailabale())
                    await this.meterProtcol.receiveByteListAsync();


                return await this.meterProtcol.SendAndReceivePacketAsync(sendingPacket);
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override APDU SendAndReceivePacket(APDU sendingPacket)
        {
            try
            {
                //1. data left in serialPort- make it to byteList 
                if (this.ConManager.isDataAvailabale())
                    this.meterProtcol.receiveByteList();


                //2. send data and receive data
                return this.meterProtcol.SendAndReceivePacket(sendingPacket);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Fixed at HighLevelSecurityLn whatever the meter info holds.
        /// </summary>
        public override AuthenticationTypeEnum specifyAssociationLevel()
        {



            return AuthenticationTypeEnum.HighLevelSecurityLn;



        }
        /// <summary>
        /// Builds the association inputs in this order: wrapper, AARQ, mechanism. Every exception
        /// becomes a FailedToMakeAssociation result carrying the exception message, so callers must
        /// inspect the result rather than catch.
        /// </summary>
        public override async Task<AssociationResult> HighLevelSecurityLnAsync()
        {
            try
            {
                // Always uses the management client, with this meter's logical device name and
                // SAP; additionalInfo is passed empty.
                this.Wrapper = createWrapper("MANAGEMENT_CLIENT", this.LogicalDeviceName.DeviceName, this.Sap, "");


                // The system title comes from the shared ServerSystemTitleFactory instance, keyed
                // by this meter's logical device name. The AARQ_HLS overload used here takes no
                // explicit challenge argument.
                this.Aarq = new AARQ_HLS(new AssociationModel { AuthenticationType = AuthenticationTypeEnum.HighLevelSecurityLn },
                    ServerSystemTitleFactory.Instance.createServerSystemTitle(this.LogicalDeviceName)
                    .getServerSystemTitle().sysT
                    );

                //make auth mechanism
                IHlsMechanism hlsMechanism = new HlsMechanismFactory().createAuthenticatioMechanism(this);

                //mechanism of hls depends on challenges
                hlsMechanism.ctosMinLen = 16;
                // Setting ctosMinLen and ctosMaxLen both to 16 pins the length to exactly 16.
                hlsMechanism.ctosMaxLen = 16;


                //hls auth mechanism
                HlsAuthenticationMechanism authenticationMechanism = new HlsAuthenticationMechanism(hlsMechanism);


                // The key check runs after Wrapper and Aarq have already been replaced, so a
                // rejection leaves those new values in place. Only a null AK_GlobalUnicast fails
                // the check, and the result is then RejectedByHe.
                if (!this.checkMeterinfoForHLS())
                    return new AssociationResult
                    {
                        result = AssociationResult.MeterAssociationResult.RejectedByHe,
                        message = "check whether ciphering enabled is false or some ciphering keys of the meter is null"
                    };

                //make association
                AssociationResult result = await authenticationMechanism.makeAssociationAsync(this, new AssociationModel(),
                    this.meterInfo.CipheringEnabled);


                // When the invoke id manager reports totallyBusy after the association, it is
                // replaced with a fresh InvokeIdManager.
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
        /// Synchronous twin of HighLevelSecurityLnAsync with identical steps; keep the two in step
        /// when changing either.
        /// </summary>
        public override AssociationResult HighLevelSecurityLn()
        {
            try
            {
                this.Wrapper = createWrapper("MANAGEMENT_CLIENT", this.LogicalDeviceName.DeviceName, this.Sap, "");


                this.Aarq = new AARQ_HLS(new AssociationModel { AuthenticationType = AuthenticationTypeEnum.HighLevelSecurityLn },
                    ServerSystemTitleFactory.Instance.createServerSystemTitle(this.LogicalDeviceName)
                    .getServerSystemTitle().sysT
                    );

                //make auth mechanism
                IHlsMechanism hlsMechanism = new HlsMechanismFactory().createAuthenticatioMechanism(this);

                //mechanism of hls depends on challenges
                hlsMechanism.ctosMinLen = 16;
                hlsMechanism.ctosMaxLen = 16;


                //hls auth mechanism
                HlsAuthenticationMechanism authenticationMechanism = new HlsAuthenticationMechanism(hlsMechanism);



                if (!this.checkMeterinfoForHLS())
                    return new AssociationResult
                    {
                        result = AssociationResult.MeterAssociationResult.RejectedByHe,
                        message = "check whether ciphering enabled is false or some ciphering keys of the meter is null"
                    };



                //make association
                AssociationResult result = authenticationMechanism.makeAssociation(this,
                    new AssociationModel(),
                    this.meterInfo.CipheringEnabled);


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
        /// Checks only that AK_GlobalUnicast is non-null; CipheringEnabled is not read here.
        /// </summary>
        private bool checkMeterinfoForHLS()
        {
            if (this.meterInfo.AK_GlobalUnicast == null)
            {
                return false;
            }

            return true;
        }


    }

}
