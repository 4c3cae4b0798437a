/*
 * Adapts a DLMS/COSEM meter reached over RF. It picks a manufacturer-specific inner meter from the
 * first three letters of the logical device name and forwards nearly every member to it, so keys,
 * AARQ, wrapper, counters and connection manager live in the inner object. A few behaviours are
 * fixed here whatever the inner type: no async retries, one packet attempt, disabled list services
 * and selective access, automatic invoke-id clearing, and an RF-specific AARQ tweak. The inner
 * meter must exist before any forwarding property is touched, because every forwarding getter and
 * setter dereferences it.
 */
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.LockingClasses;
using DALRETEC.Atomic.Common.Specifications.Base.Meter;
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.AARE;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.AARQ;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.RLRE;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.RLRQ;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren;
using DALRETEC.Atomic.Core.HeadEndModels.Dcus;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols;
using Hes.Models.MeterDisconnectionMechanisms;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.HeadEndModels.Meter.DlmsCosemMeterChildren
{
    public class RfMeter : DlmsCosemMeter
    {
        /// <summary>
        /// Inner meter that receives the forwarded calls. It is null until the constructor's switch
        /// runs.
        /// </summary>
        public DlmsCosemMeter meter { get; set; }
        public RfMeter(string logicalDevName) : base()
        {
            try
            {
                // Throws when the name is null or shorter than three characters, and the exception
                // leaves the constructor. Upper-casing makes a name starting "hxe" select
                // OldHxeMeter just as "HXE" does.
                string code = logicalDevName.Substring(0, 3).ToUpper();
                switch (code)
                {
                    case "LYE": this.meter = new LyeMeter(); break;
                    case "TFC": this.meter = new TfcMeter(); break;
                    case "HXE": this.meter = new OldHxeMeter(); break;
                    case "BSC": this.meter = new BscMeter(); break;
                    // Unlisted prefixes fall back to a plain DlmsCosemMeter.
                    default: this.meter = new DlmsCosemMeter(); break;
                }
                // These assignments go through the forwarding overrides, so the name, system title
                // and RF connection manager are stored on the inner meter.
                LogicalDeviceName = new COSEMLogicalDeviceName(logicalDevName);
                systemTitle = LogicalDeviceName.toSystemTitle();
                // The RF device id is derived from the logical device name and passed as a string
                // to the connection manager.
                ConManager = new Hes.Models.TransportLayers.RfConnectionManager(RfDeviceId.fillByLogicalDevName(LogicalDeviceName).ToString());
                // Runs once the connection manager is set. The RFWrapper value passed here reaches
                // the meter protocol factory.
                intializeMeter(Contracts.ApplicationProtocol.RFWrapper);
                // Not among the forwarded members, so this flag is assigned on the wrapper object
                // itself.
                isItaRegisterableMeter = false;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Zero asynchronous retries. These fixed values are seen only by callers that query this
        /// wrapper; code running inside the inner meter's forwarded methods reads the inner meter's
        /// own members.
        /// </summary>
        public override byte MaxRetryCountAsync
        {
            get
            {
                return 0;
            }
        }
        /// <summary>
        /// One attempt at getting a correct packet.
        /// </summary>
        public override int GettingCorrectPacketRetryCount
        {
            get
            {
                return 1;
            }
        }
        /// <summary>
        /// Follows the RfMakeAssociationEachTime setting: false gives false, any other value gives
        /// true.
        /// </summary>
        public override bool shouldMakeAssociationEachTime()
        {
            if (ConfigurableConsts.RfMakeAssociationEachTime == false) return false;
            return true;
        }
        /// <summary>
        /// Invoke ids are cleared automatically for RF meters.
        /// </summary>
        public override bool autoClearInvokeId
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Selective access is off regardless of the inner meter.
        /// </summary>
        public override bool selectiveAccessIsEnabled
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// List services are disabled for every RF meter, even when the inner meter enables them,
        /// as TfcMeter does for set and action lists.
        /// </summary>
        public override bool isActionListEnabled()
        {
            return false;
        }
        public override bool isGetListEnabled()
        {
            return false;
        }
        public override bool isSetListEnabled()
        {
            return false;
        }
        /// <summary>
        /// Not forwarded. HlsAuthenticationMechanism calls it after choosing the context name.
        /// Because Aarq forwards, it edits the inner meter's AARQ, advertising a 220-byte client
        /// receive PDU and the event-notification conformance bit.
        /// </summary>
        public override void initializeAarqIfNeeded()
        {
            this.Aarq.userInformationAARQ.InitiateRequest.ClientMaxReceivePduSize = 220;
            this.Aarq.userInformationAARQ.InitiateRequest.Conformance.event_notification = true;
        }
        /// <summary>
        /// Builds the components. Each assigned member forwards, so it lands on the inner meter.
        /// The disconnection-mechanism and meter-protocol factories receive this RfMeter rather
        /// than the inner meter, and the protocol factory also gets the passed protocol and the
        /// "RF" tag. Invoke-id manager and both invocation counters start fresh on each call.
        /// </summary>
        public override void intializeMeter(Contracts.ApplicationProtocol prtcl)
        {
            this.applicationProtocol = prtcl;
            this.meter.applicationProtocol = Contracts.ApplicationProtocol.Wrapper;
            this.meterComponentsFactory = new MeterComponentsFactory();
            DisconnectionMechanism = meterComponentsFactory.createDisconnectionMechanism(this);
            meterProtcol = meterComponentsFactory.createMeterProtocol(this, prtcl, "RF");
            meterInfo = new Hes.Models.MeterInformationManager();
            invokeIdManager = new InvokeIdManager();
            invocationCounterUniCast = new Ciphering.AesGcmManagement.InvocationCounter();
            invocationCounterBroadCast = new Ciphering.AesGcmManagement.InvocationCounter();
        }

        /// <summary>
        /// Aare and Aarq forward, so association state prepared through this wrapper is the same
        /// state the inner meter's association code uses.
        /// </summary>
        public override AARE_apdu Aare { get => meter.Aare; set => meter.Aare = value; }
        public override AARQ_apdu Aarq { get => meter.Aarq; set => meter.Aarq = value; }

        public override COSEMLogicalDeviceName assignMeterName(string meterName)
        {
            return meter.assignMeterName(meterName);
        }
        /// <summary>
        /// Association runs on the inner meter. The default authentication type is
        /// HighLevelSecurityLn.
        /// </summary>
        public override async Task<AssociationResult> AssociationAsync(Contracts.Enums.AuthenticationTypeEnum authenticationType = Contracts.Enums.AuthenticationTypeEnum.HighLevelSecurityLn)
        {
            return await meter.AssociationAsync(authenticationType);
        }
        public override AssociationResult Association(Contracts.Enums.AuthenticationTypeEnum authenticationType = Contracts.Enums.AuthenticationTypeEnum.HighLevelSecurityLn)
        {
            return meter.Association(authenticationType);
        }
        public override Tuple<bool, ILockingClass> checkWhetherMeterNeedToBeLocked()
        {
            return meter.checkWhetherMeterNeedToBeLocked();
        }
        /// <summary>
        /// The connection manager built in the constructor is stored here on the inner meter, which
        /// the forwarded send and receive methods below then use.
        /// </summary>
        public override Hes.Models.TransportLayers.IConnectionManager ConManager { get => meter.ConManager; set => meter.ConManager = value; }
        public override Wrapper createWrapper(string publicOrmanagementClient, string meterName = "", ushort SapOfTheMeter = 1, string additionalInfo="")
        {
            return meter.createWrapper(publicOrmanagementClient, meterName, SapOfTheMeter, additionalInfo);
        }
        public override IDisconnectionMechanism DisconnectionMechanism { get => meter.DisconnectionMechanism; set => meter.DisconnectionMechanism = value; }
        /// <summary>
        /// Both Dispose overloads act only on the inner meter.
        /// </summary>
        public override void Dispose()
        {
            meter.Dispose();
        }
        public override void Dispose(bool disposing)
        {
            meter.Dispose(disposing);
        }
        public override bool dontRelease { get => meter.dontRelease; set => meter.dontRelease = value; }

        internal override async Task ExceptionResponseReceived(APDU sendingPacket)
        {
            await meter.ExceptionResponseReceived(sendingPacket);
        }
        public override async Task<DlmsCosemMeter> firstHandShake(System.IO.MemoryStream stream = null)
        {
            return await meter.firstHandShake(stream);
        }
        /// <summary>
        /// Block-transfer recursion continues inside the inner meter, so follow-up blocks use the
        /// inner meter's own settings.
        /// </summary>
        public override async Task<List<XDLMS_APDU>> GetBlocksRecursiveAsync(XDLMS_APDU previousReceivedPacket)
        {
            return await meter.GetBlocksRecursiveAsync(previousReceivedPacket);
        }
        public override List<XDLMS_APDU> GetBlocksRecursive(XDLMS_APDU previousReceivedPacket)
        {
            return meter.GetBlocksRecursive(previousReceivedPacket);
        }
        public override async Task<int> GetGprsSignalStrength()
        {
            return await meter.GetGprsSignalStrength();
        }
        public override async Task getMeterInsformationAsync()
        {
            await meter.getMeterInsformationAsync();
        }
        public override void getMeterInsformation()
        {
            meter.getMeterInsformation();
        }
        public override async Task<COSEMLogicalDeviceName> GetMrid()
        {
            return await meter.GetMrid();
        }
        public override async Task<APDU> GetPacket()
        {
            return await meter.GetPacket();
        }

        public override async Task<Classes.Class17Components.AsslistType> getSapAssignments()
        {
            return await meter.getSapAssignments();
        }
        /// <summary>
        /// Frame counters are read through the inner meter's association and connection.
        /// </summary>
        public override async Task<uint> GetSecurityFrameCounterBroadcastKeyAsync()
        {
            return await meter.GetSecurityFrameCounterBroadcastKeyAsync();
        }
        public override uint GetSecurityFrameCounterBroadcastKey()
        {
            return meter.GetSecurityFrameCounterBroadcastKey();
        }
        public override async Task<uint> GetSecurityFrameCounterUnicastKeyAsync()
        {
            return await meter.GetSecurityFrameCounterUnicastKeyAsync();
        }
        public override uint GetSecurityFrameCounterUnicastKey()
        {
            return meter.GetSecurityFrameCounterUnicastKey();
        }

        public override async Task<DALRETEC.Atomic.Core.CosemApdus.APDU> GetSpecificPacket(string packetType)
        {
            return await meter.GetSpecificPacket(packetType);
        }

        public override async Task<object> GetValueAsync(Cosem_Attribute_Descriptor cosemAttrDiscriptor)
        {
            return await meter.GetValueAsync(cosemAttrDiscriptor);
        }
        public override object GetValue(Cosem_Attribute_Descriptor cosemAttrDiscriptor)
        {
            return meter.GetValue(cosemAttrDiscriptor);
        }
        public override async Task<AssociationResult> HighLevelSecurityLnAsync()
        {
            return await meter.HighLevelSecurityLnAsync();
        }
        public override AssociationResult HighLevelSecurityLn()
        {
            return meter.HighLevelSecurityLn();
        }
        public override Ciphering.AesGcmManagement.InvocationCounter invocationCounterBroadCast { get => meter.invocationCounterBroadCast; set => meter.invocationCounterBroadCast = value; }
        public override Ciphering.AesGcmManagement.InvocationCounter invocationCounterUniCast { get => meter.invocationCounterUniCast; set => meter.invocationCounterUniCast = value; }

        public override InvokeIdManager invokeIdManager { get => meter.invokeIdManager; set => meter.invokeIdManager = value; }

        public override bool isMeterAlive { get => meter.isMeterAlive; set => meter.isMeterAlive = value; }

        public override ILockingClass lockingClass { get => meter.lockingClass; set => meter.lockingClass = value; }
        public override COSEMLogicalDeviceName LogicalDeviceName { get => meter.LogicalDeviceName; set => meter.LogicalDeviceName = value; }

        public override async Task<AssociationResult> LowLevelSecurityLnAssociationAsync()
        {
            return await meter.LowLevelSecurityLnAssociationAsync();
        }
        public override AssociationResult LowLevelSecurityLnAssociation()
        {
            return meter.LowLevelSecurityLnAssociation();
        }
        /// <summary>
        /// byForce is passed through unchanged to the inner meter's choice between LLS and HLS.
        /// </summary>
        public override async Task<AssociationResult> MakeLlsOrHlsAssociationAsync(bool byForce = false)
        {
            return await meter.MakeLlsOrHlsAssociationAsync(byForce);
        }
        public override AssociationResult MakeLlsOrHlsAssociation(bool byForce = false)
        {
            return meter.MakeLlsOrHlsAssociation(byForce);
        }

        /// <summary>
        /// Forwarded, so a TfcMeter inner meter yields 10.
        /// </summary>
        public override int MAX_NUMBER_OF_READINGS_IN_PER_REQUEST => meter.MAX_NUMBER_OF_READINGS_IN_PER_REQUEST;

        public override MeterComponentsFactory meterComponentsFactory { get => meter.meterComponentsFactory; set => meter.meterComponentsFactory = value; }

        public override Hes.Models.MeterInformationManager meterInfo { get => meter.meterInfo; set => meter.meterInfo = value; }
        public override IMeterProtocol meterProtcol { get => meter.meterProtcol; set => meter.meterProtcol = value; }
        public override void muteLogs()
        {
            meter.muteLogs();
        }
        public override async Task<AssociationResult> NoSecurityLnAssociationAsync()
        {
            return await meter.NoSecurityLnAssociationAsync();
        }
        public override AssociationResult NoSecurityLnAssociation()
        {
            return meter.NoSecurityLnAssociation();
        }
        internal override void onDataNotification(DataNotification dataNotification_apdu)
        {
            meter.onDataNotification(dataNotification_apdu);
        }
        public override void onDisconnect()
        {
            meter.onDisconnect();
        }
        public override void onTimeOut()
        {
            meter.onTimeOut();
        }
        public override async Task<string> onWrapperProblem()
        {
            return await meter.onWrapperProblem();
        }
        public override DlmsCosemDataConcentrator parentDc { get => meter.parentDc; set => meter.parentDc = value; }
        public override async Task<List<byte>> receiveBytes()
        {
            return await meter.receiveBytes();
        }
        public override async Task<bool> ReleaseAssociationAsync()
        {
            return await meter.ReleaseAssociationAsync();
        }
        public override bool ReleaseAssociation()
        {
            return meter.ReleaseAssociation();
        }

        public override RLRE_apdu Rlre { get => meter.Rlre; set => meter.Rlre = value; }
        public override RLRQ_apdu Rlrq { get => meter.Rlrq; set => meter.Rlrq = value; }
        public override ushort Sap { get => meter.Sap; set => meter.Sap = value; }
        /// <summary>
        /// Sending and receiving run on the inner meter, using the connection manager assigned in
        /// the constructor.
        /// </summary>
        public override async Task<APDU> SendAndReceivePacketAsync(APDU sendingPacket)
        {
            return await meter.SendAndReceivePacketAsync(sendingPacket);
        }
        public override APDU SendAndReceivePacket(APDU sendingPacket)
        {
            return meter.SendAndReceivePacket(sendingPacket);
        }
        public override async Task sendBytes(List<byte> bytes)
        {
            await meter.sendBytes(bytes);
        }
        public override async Task SendPacket(APDU sendingPacket)
        {
            await meter.SendPacket(sendingPacket);
        }

        public override List<Contracts.Enums.APDU_TAG> skippingApdus()
        {
            return meter.skippingApdus();
        }
        public override SystemTitle systemTitle { get => meter.systemTitle; set => meter.systemTitle = value; }

        public override void unMuteLogs()
        {
            meter.unMuteLogs();
        }
        public override Wrapper Wrapper { get => meter.Wrapper; set => meter.Wrapper = value; }
        public override Contracts.Enums.AuthenticationTypeEnum specifyAssociationLevel()
        {
            return meter.specifyAssociationLevel();
        }
        /// <summary>
        /// The wrapper prints as its inner meter.
        /// </summary>
        public override string ToString()
        {
            return this.meter.ToString();
        }
        /// <summary>
        /// The server PDU size comes from the inner meter, while the client size is fixed at 220 in
        /// initializeAarqIfNeeded.
        /// </summary>
        public override ushort ServerMaxReceivePduSize => meter.ServerMaxReceivePduSize;
        public override Contracts.ApplicationProtocol applicationProtocol { get => meter.applicationProtocol; set => meter.applicationProtocol = value; }
        public override int readTimeOut { get => meter.readTimeOut; set => meter.readTimeOut = value; }
    }
}
