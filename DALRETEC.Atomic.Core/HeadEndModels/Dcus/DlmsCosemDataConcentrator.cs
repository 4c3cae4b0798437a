/*
 * Models a data concentrator as a meter that hands all its meter behaviour to an inner meter,
 * DcItself, while also holding the child meters reached through it. Every overridden property and
 * method in the region below reads, writes or calls the same member on DcItself. Association
 * state, counters, wrapper and connection therefore live in that inner object, not in the
 * concentrator. The first two constructors build DcItself and the children through virtual factory
 * methods that subclasses supply, then mark each child with this concentrator as its parent. The
 * third constructor takes both ready-made and sets no parent links.
 */
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.AARE;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.AARQ;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.RLRE;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.RLRQ;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols;
using Hes.Models;
using Hes.Models.MeterDisconnectionMechanisms;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.LockingClasses;
using DALRETEC.Atomic.Common.Specifications;
using DALRETEC.Atomic.Common.Specifications.Base.Meter;
using DALRETEC.Atomic.Core.Classes.Class17Components;
using Hes.Models.TransportLayers;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading.Tasks;
using Contracts;
using static Contracts.Enums;
using DALRETEC.Atomic.Ciphering.AesGcmManagement;
using System.IO;
using static DALRETEC.Atomic.Common.ByteBuffer;
using DALRETEC.Atomic.Core.HeadEndModels.HeartBits;

namespace DALRETEC.Atomic.Core.HeadEndModels.Dcus
{
    /// <summary>
    /// The forwarding members all dereference DcItself, so using any of them before DcItself is
    /// assigned throws NullReferenceException.
    /// </summary>
    public abstract class DlmsCosemDataConcentrator : DlmsCosemMeter
    {
        /// <summary>
        /// Order matters here: DcItself is created first because the next statement reads
        /// meterComponentsFactory and writes DisconnectionMechanism, and both go through DcItself.
        /// createDcItself and createDcChildMeters are virtual calls made from this constructor. An
        /// override therefore runs before the subclass constructor body and cannot rely on fields
        /// that body sets. The base versions throw NotImplementedException, so a subclass using
        /// this constructor must override both.
        /// </summary>
        public DlmsCosemDataConcentrator(AsslistType asslistType, Socket socket)
        {
            this.asslistType = asslistType;
            // Stored here, but nothing else in this class reads it.
            this.socket = socket;
            this.DcItself = createDcItself();
            // DcItself's disconnection drops and disposes the concentrator, which is registered under the name.
            this.DisconnectionMechanism = this.meterComponentsFactory.createDisconnectionMechanism(this);
            // If createDcChildMeters returns null, the loop below throws NullReferenceException;
            // an empty list simply leaves the concentrator with no children.
            this.meters = createDcChildMeters();

            foreach (DlmsCosemMeter meter in meters)
            {
                // If a child is itself a concentrator, its parentDc setter forwards, so the link
                // is stored on that child's DcItself.
                meter.parentDc = this;
            }
        }


        /// <summary>
        /// Same sequence as the constructor above, with meterInfo added at the end.
        /// </summary>
        public DlmsCosemDataConcentrator(AsslistType asslistType, MeterInformationManager meterInfo, Socket socket)
        {
            this.asslistType = asslistType;
            this.socket = socket;
            this.DcItself = createDcItself();
            this.DisconnectionMechanism = this.meterComponentsFactory.createDisconnectionMechanism(this);
            this.meters = createDcChildMeters();
            // meterInfo is a forwarding property, so this writes DcItself.meterInfo and must
            // follow createDcItself. It is assigned after createDcChildMeters, so that method only
            // sees whatever meterInfo DcItself already had.
            this.meterInfo = meterInfo;

            foreach (DlmsCosemMeter meter in meters)
            {
                meter.parentDc = this;
            }
        }



        /// <summary>
        /// Takes both parts as given and calls no factory. Children get no parent link, asslistType
        /// and socket stay at their defaults, and meters may be null, as DigitalDcu passes it.
        /// </summary>
        public DlmsCosemDataConcentrator(DlmsCosemMeter DcItself, List<DlmsCosemMeter> meters)
        {
            this.DcItself = DcItself;           
            this.meters = meters;
        }




        /// <summary>
        /// Child meters behind this concentrator; null when the third constructor is given null.
        /// </summary>
        public List<DlmsCosemMeter> meters { get; set; }
        /// <summary>
        /// The inner meter every member in the forwarding region uses; it must be non-null before
        /// any of them is touched.
        /// </summary>
        public DlmsCosemMeter DcItself { get; set; }
        /// <summary>
        /// Set only by the first two constructors; nothing in this class reads it afterwards.
        /// </summary>
        protected AsslistType asslistType;

        protected Socket socket;



        /// <summary>
        /// Factory for DcItself, called once from the first two constructors; this base version
        /// throws NotImplementedException.
        /// </summary>
        public virtual DlmsCosemMeter createDcItself()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Factory for the child list, called after DcItself and its disconnection mechanism exist;
        /// this base version throws NotImplementedException.
        /// </summary>
        public virtual List<DlmsCosemMeter> createDcChildMeters()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Disposes only DcItself, and only while it reports alive. Child meters in meters are left
        /// untouched.
        /// </summary>
        public override void Dispose()
        {
            if (DcItself.isMeterAlive)
            {
                DcItself.Dispose();
                // Clearing the flag makes a second Dispose call do nothing. Because isMeterAlive
                // here forwards to DcItself, the concentrator itself also reads as not alive.
                DcItself.isMeterAlive = false;
            }
        }







        //DlmsCosemDataConcentrator will act as an intermediate class for DlmsCosemMeter. All of the Meter functions will be Overrridden to call them

        #region Intermediate for DlmsCosemMeter


        public override AARE_apdu Aare
        {
            // From here on, each member forwards to the same member on DcItself, so getting or
            // setting it on the concentrator reads or changes the inner meter's state.
            get
            {
                return DcItself.Aare;
            }
            set
            {
                DcItself.Aare = value;
            }
        }

        public override AARQ_apdu Aarq
        {
            get
            {
                return DcItself.Aarq;
            }
            set
            {
                DcItself.Aarq = value;
            }
        }

        public override COSEMLogicalDeviceName assignMeterName(string meterName)
        {
            return DcItself.assignMeterName(meterName);
        }

        /// <summary>
        /// Async members await the inner call, so its result and any exception reach the caller
        /// unchanged.
        /// </summary>
        public override async Task<AssociationResult> AssociationAsync(AuthenticationTypeEnum authenticationType = AuthenticationTypeEnum.NoSecurityLn)
        {
            return await DcItself.AssociationAsync(authenticationType);
        }

        public override AssociationResult Association(AuthenticationTypeEnum authenticationType = AuthenticationTypeEnum.NoSecurityLn)
        {
            return DcItself.Association(authenticationType);
        }

        public override IConnectionManager ConManager
        {
            get
            {
                return DcItself.ConManager;
            }
            set
            {
                DcItself.ConManager = value;
            }
        }

        public override bool dontRelease
        {
            get
            {
                return DcItself.dontRelease;
            }
            set
            {
                DcItself.dontRelease = value;
            }
        }

        /// <summary>
        /// Internal callbacks forward as well, so packet-level events raised on the concentrator
        /// are handled by the inner meter.
        /// </summary>
        internal override async Task ExceptionResponseReceived(APDU sendingPacket)
        {
            await DcItself.ExceptionResponseReceived(sendingPacket);
        }

        /// <summary>
        /// The returned meter comes from DcItself's handshake, so callers get whatever object that
        /// method returns, not necessarily this concentrator.
        /// </summary>
        public override async Task<DlmsCosemMeter> firstHandShake(MemoryStream stream = null)
        {
            return await DcItself.firstHandShake(stream);
        }

        public override async Task<int> GetGprsSignalStrength()
        {
            return await DcItself.GetGprsSignalStrength();
        }

        public override async Task getMeterInsformationAsync()
        {
            await DcItself.getMeterInsformationAsync();
        }

        public override void getMeterInsformation()
        {
            DcItself.getMeterInsformation();
        }

        public override async Task<COSEMLogicalDeviceName> GetMrid()
        {
            return await DcItself.GetMrid();
        }

        public override async Task<APDU> GetPacket()
        {
            return await DcItself.GetPacket();
        }

        public override async Task<APDU> GetSpecificPacket(string packetType)
        {
            return await DcItself.GetSpecificPacket(packetType);
        }

        public override async Task<AsslistType> getSapAssignments()
        {
            return await DcItself.getSapAssignments();
        }

        public override async Task<uint> GetSecurityFrameCounterBroadcastKeyAsync()
        {
            return await DcItself.GetSecurityFrameCounterBroadcastKeyAsync();
        }

        public override uint GetSecurityFrameCounterBroadcastKey()
        {
            return DcItself.GetSecurityFrameCounterBroadcastKey();
        }
        public override async Task<uint> GetSecurityFrameCounterUnicastKeyAsync()
        {
            return await DcItself.GetSecurityFrameCounterUnicastKeyAsync();
        }
        public override uint GetSecurityFrameCounterUnicastKey()
        {
            return DcItself.GetSecurityFrameCounterUnicastKey();
        }

        public override async Task<object> GetValueAsync(Cosem_Attribute_Descriptor cosemAttrDiscriptor)
        {
            return await DcItself.GetValueAsync(cosemAttrDiscriptor);
        }

        public override object GetValue(Cosem_Attribute_Descriptor cosemAttrDiscriptor)
        {
            return DcItself.GetValue(cosemAttrDiscriptor);
        }

        public override async Task<AssociationResult> HighLevelSecurityLnAsync()
        {
            return await DcItself.HighLevelSecurityLnAsync();
        }

        public override AssociationResult HighLevelSecurityLn()
        {
            return DcItself.HighLevelSecurityLn();
        }

        public override InvocationCounter invocationCounterBroadCast
        {
            get
            {
                return DcItself.invocationCounterBroadCast;
            }
            set
            {
                DcItself.invocationCounterBroadCast = value;
            }
        }
        public override InvocationCounter invocationCounterUniCast
        {
            get
            {
                return DcItself.invocationCounterUniCast;
            }
            set
            {
                DcItself.invocationCounterUniCast = value;
            }
        }

        public override InvokeIdManager invokeIdManager
        {
            get
            {
                return DcItself.invokeIdManager;
            }
            set
            {
                DcItself.invokeIdManager = value;
            }
        }

        /// <summary>
        /// Dispose relies on this flag; reading or writing it here checks or changes DcItself's
        /// flag.
        /// </summary>
        public override bool isMeterAlive
        {
            get
            {
                return DcItself.isMeterAlive;
            }
            set
            {
                DcItself.isMeterAlive = value;
            }
        }

        public override COSEMLogicalDeviceName LogicalDeviceName
        {
            get
            {
                return DcItself.LogicalDeviceName;
            }
            set
            {
                DcItself.LogicalDeviceName = value;
            }
        }

        public override async Task<AssociationResult> LowLevelSecurityLnAssociationAsync()
        {
            return await DcItself.LowLevelSecurityLnAssociationAsync();
        }

        public override AssociationResult LowLevelSecurityLnAssociation()
        {
            return DcItself.LowLevelSecurityLnAssociation();
        }

        public override async Task<AssociationResult> MakeLlsOrHlsAssociationAsync(bool byForce = false)
        {
            return await DcItself.MakeLlsOrHlsAssociationAsync(byForce);
        }

        public override AssociationResult MakeLlsOrHlsAssociation(bool byForce = false)
        {
            return DcItself.MakeLlsOrHlsAssociation(byForce);
        }

        /// <summary>
        /// The second constructor's assignment lands here and is stored on DcItself.
        /// </summary>
        public override MeterInformationManager meterInfo
        {
            get
            {
                return DcItself.meterInfo;
            }
            set
            {
                DcItself.meterInfo = value;
            }
        }
        public override IMeterProtocol meterProtcol
        {
            get
            {
                return DcItself.meterProtcol;
            }
            set
            {
                DcItself.meterProtcol = value;
            }
        }

        public override async Task<AssociationResult> NoSecurityLnAssociationAsync()
        {
            return await DcItself.NoSecurityLnAssociationAsync();
        }

        public override AssociationResult NoSecurityLnAssociation()
        {
            return DcItself.NoSecurityLnAssociation();
        }

        /// <summary>
        /// Forwards like the rest, so a concentrator nested inside another records its parent on
        /// its own DcItself. The constructor loops reach this setter whenever a child is a
        /// concentrator.
        /// </summary>
        public override DlmsCosemDataConcentrator parentDc
        {
            get
            {
                return this.DcItself.parentDc;
            }
            set
            {
                this.DcItself.parentDc = value;
            }
        }

        public override async Task<List<byte>> receiveBytes()
        {
            return await DcItself.receiveBytes();
        }
        public override async Task<bool> ReleaseAssociationAsync()
        {
            return await DcItself.ReleaseAssociationAsync();
        }
        public override bool ReleaseAssociation()
        {
            return DcItself.ReleaseAssociation();
        }

        public override RLRE_apdu Rlre
        {
            get
            {
                return DcItself.Rlre;
            }
            set
            {
                DcItself.Rlre = value;
            }
        }

        public override RLRQ_apdu Rlrq
        {
            get
            {
                return DcItself.Rlrq;
            }
            set
            {
                DcItself.Rlrq = value;
            }
        }

        public override ushort Sap
        {
            get
            {
                return DcItself.Sap;
            }
            set
            {
                DcItself.Sap = value;
            }
        }

        public override async Task<APDU> SendAndReceivePacketAsync(APDU sendingPacket)
        {
            return await DcItself.SendAndReceivePacketAsync(sendingPacket);
        }

        public override APDU SendAndReceivePacket(APDU sendingPacket)
        {
            return DcItself.SendAndReceivePacket(sendingPacket);
        }

        public override async Task SendPacket(APDU sendingPacket)
        {
            await DcItself.SendPacket(sendingPacket);
        }

        public override async Task sendBytes(List<byte> bytes)
        {
            await DcItself.sendBytes(bytes);
        }

        public override SystemTitle systemTitle
        {
            get
            {
                return DcItself.systemTitle;
            }
            set
            {
                DcItself.systemTitle = value;
            }
        }

        public override Wrapper Wrapper
        {
            get
            {
                return DcItself.Wrapper;
            }
            set
            {
                DcItself.Wrapper = value;
            }
        }

        /// <summary>
        /// Only the first three arguments reach DcItself.createWrapper.
        /// </summary>
        public override Wrapper createWrapper(string publicOrmanagementClient, string meterName = "", ushort SapOfTheMeter = 1, string additionalInfo = "")
        {
            return DcItself.createWrapper(publicOrmanagementClient, meterName, SapOfTheMeter);
        }

        /// <summary>
        /// The constructors read the factory through this getter, which is why DcItself has to
        /// exist before DisconnectionMechanism is created.
        /// </summary>
        public override MeterComponentsFactory meterComponentsFactory
        {
            get
            {
                return DcItself.meterComponentsFactory;
            }
            set
            {
                DcItself.meterComponentsFactory = value;
            }
        }

        internal override void onDataNotification(DataNotification dataNotification_apdu)
        {
            DcItself.onDataNotification(dataNotification_apdu);
        }

        /// <summary>
        /// Assigned in the first two constructors right after DcItself is built, so the mechanism
        /// is held by the inner meter.
        /// </summary>
        public override IDisconnectionMechanism DisconnectionMechanism
        {
            get
            {
                return DcItself.DisconnectionMechanism;
            }
            set
            {
                DcItself.DisconnectionMechanism = value;
            }
        }
        /// <summary>
        /// Disconnect and timeout events run DcItself's handlers.
        /// </summary>
        public override void onDisconnect()
        {
            DcItself.onDisconnect();
        }

        public override void onTimeOut()
        {
            DcItself.onTimeOut();
        }

        public override async Task<string> onWrapperProblem()
        {
            return await DcItself.onWrapperProblem();
        }

        public override ILockingClass lockingClass
        {
            get
            {
                return DcItself.lockingClass;
            }
            set
            {
                DcItself.lockingClass = value;
            }
        }

        public override bool shouldMakeAssociationEachTime()
        {
            return DcItself.shouldMakeAssociationEachTime();
        }

        public override bool isGetListEnabled()
        {
            return DcItself.isGetListEnabled();
        }

        public override bool isSetListEnabled()
        {
            return DcItself.isSetListEnabled();
        }

        public override bool isActionListEnabled()
        {
            return DcItself.isActionListEnabled();
        }

        /// <summary>
        /// Read-only limits such as this one, the retry counts and ServerMaxReceivePduSize have no
        /// setter here and come straight from DcItself.
        /// </summary>
        public override int MAX_NUMBER_OF_READINGS_IN_PER_REQUEST
        {
            get
            {
                return DcItself.MAX_NUMBER_OF_READINGS_IN_PER_REQUEST;
            }
        }

        public override async Task<List<XDLMS_APDU>> GetBlocksRecursiveAsync(XDLMS_APDU previousReceivedPacket)
        {
            return await DcItself.GetBlocksRecursiveAsync(previousReceivedPacket);
        }

        public override List<XDLMS_APDU> GetBlocksRecursive(XDLMS_APDU previousReceivedPacket)
        {
            return DcItself.GetBlocksRecursive(previousReceivedPacket);
        }

        public override List<APDU_TAG> skippingApdus()
        {
            return DcItself.skippingApdus();
        }

        public override bool autoClearInvokeId
        {
            get
            {
                return DcItself.autoClearInvokeId;
            }
            set
            {
                DcItself.autoClearInvokeId = value;
            }
        }

        public override void initializeAarqIfNeeded()
        {
            DcItself.initializeAarqIfNeeded();
        }

        public override bool selectiveAccessIsEnabled
        {
            get
            {
                return DcItself.selectiveAccessIsEnabled;
            }
            set
            {
                DcItself.selectiveAccessIsEnabled = value;
            }
        }

        public override void intializeMeter(ApplicationProtocol prtcl)
        {
            DcItself.intializeMeter(prtcl);
        }

        public override int GettingCorrectPacketRetryCount
        {
            get
            {
                return DcItself.GettingCorrectPacketRetryCount;
            }
        }

        public override byte MaxRetryCountAsync
        {
            get
            {
                return DcItself.MaxRetryCountAsync;
            }
        }

        public override AuthenticationTypeEnum specifyAssociationLevel()
        {
            return DcItself.specifyAssociationLevel();
        }

        public override bool isItaRegisterableMeter
        {
            get
            {
                return DcItself.isItaRegisterableMeter;
            }
            set
            {
                DcItself.isItaRegisterableMeter = value;
            }
        }
        /// <summary>
        /// Text form is DcItself's, so logs show the concentrator as its inner meter.
        /// </summary>
        public override string ToString()
        {
            return DcItself.ToString();
        }

        public override ushort ServerMaxReceivePduSize
        {
            get
            {
                return DcItself.ServerMaxReceivePduSize;
            }
        }

        public override ApplicationProtocol applicationProtocol
        {
            get
            {
                return DcItself.applicationProtocol;
            }
            set
            {
                DcItself.applicationProtocol = value;
            }
        }
        
        public override int readTimeOut
        {
            get
            {
                return DcItself.readTimeOut;
            }
            set
            {
                DcItself.readTimeOut = value;
            }
        }
        #endregion
    }
}
