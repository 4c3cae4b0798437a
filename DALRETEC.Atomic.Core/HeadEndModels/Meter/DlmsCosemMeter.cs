/*
 * Represents one DLMS/COSEM meter as seen by the head-end: it owns a transport connection, a
 * protocol object that frames APDUs, invoke-id and invocation-counter state, and the
 * AARQ/AARE/RLRQ/RLRE of the current application association. A constructor picks the transport
 * and then intializeMeter builds the shared components, which every later call depends on. Reads
 * go through GetValue/GetValueAsync, which send a Get-Request-Normal and, for block transfer,
 * fetch and merge the remaining blocks. Associations come in no-security, LLS and HLS forms.
 * MakeLlsOrHlsAssociation can first open a public association to read the unicast frame counter,
 * release it, and then associate at the configured level. Locking, disconnection handling and
 * per-manufacturer behaviour are exposed as virtual members that subclasses can override.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using static DALRETEC.Atomic.Common.Consts;
using DALRETEC.Atomic.Common.Specifications.Base.Meter;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.AARQ;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.AARE;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.RLRQ;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.RLRE;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols;
using DALRETEC.Atomic.Core.HeadEndModels.Dcus;
using static Contracts.Enums;


namespace DALRETEC.Atomic.Core.HeadEndModels.Meter
{
    /// <summary>
    /// Every network exchange ends in meterProtcol, so intializeMeter must have run before any
    /// read, association or release. Sync and async members mirror each other step by step and
    /// share the same state fields.
    /// </summary>
    public class DlmsCosemMeter : Hes.Models.BaseMeter
    {
        #region constructors

        /// <summary>
        /// Used for an inbound TCP connection that the meter itself opened. The meter's identity is
        /// not known yet, so it is marked registerable and its name comes later from GetMrid,
        /// getSapAssignments or a data notification. readTimeOut is read here, before
        /// intializeMeter, and comes straight from configuration.
        /// </summary>
        public DlmsCosemMeter(Socket metersocket, Contracts.ApplicationProtocol prtcl = Contracts.ApplicationProtocol.Wrapper)
        {
            ConManager = new Hes.Models.TransportLayers.TcpListenerConnectionManager(metersocket, readTimeOut);
            isItaRegisterableMeter = true;
            intializeMeter(prtcl);
        }
        /// <summary>
        /// Inbound UDP variant: it has the same registerable state and unknown identity as the TCP
        /// listener constructor, but takes no read timeout.
        /// </summary>
        public DlmsCosemMeter(UdpClient udpListener, Contracts.ApplicationProtocol prtcl = Contracts.ApplicationProtocol.Wrapper)
        {
            ConManager = new Hes.Models.TransportLayers.UdpListenerConnectionManager(udpListener);
            isItaRegisterableMeter = true;
            intializeMeter(prtcl);
        }
        /// <summary>
        /// Outbound TCP variant for a meter whose logical device name is already known. The name
        /// and the system title derived from it are set before the connection manager is created,
        /// so LLS/HLS associations can use LogicalDeviceName right away.
        /// </summary>
        public DlmsCosemMeter(string logicalDevName, System.Net.IPAddress meterIp, int port, Contracts.ApplicationProtocol prtcl = Contracts.ApplicationProtocol.Wrapper)
        {
            LogicalDeviceName = new COSEMLogicalDeviceName(logicalDevName);
            isItaRegisterableMeter = false;
            systemTitle = LogicalDeviceName.toSystemTitle();
            ConManager = new Hes.Models.TransportLayers.TcpClientConnectionManager(meterIp, port, readTimeOut);
            intializeMeter(prtcl);
        }
        

        /// <summary>
        /// The order matters: the factory is created first because the disconnection mechanism and
        /// the protocol object are both built from it and both get this meter. Fresh unicast and
        /// broadcast invocation counters are created here; they only match the meter after a
        /// frame-counter read calls SetIC on them.
        /// </summary>
        public virtual void intializeMeter(Contracts.ApplicationProtocol prtcl)
        {
            applicationProtocol = prtcl;
            meterComponentsFactory = new MeterComponentsFactory();
            this.DisconnectionMechanism = this.meterComponentsFactory.createDisconnectionMechanism(this);
            meterProtcol = meterComponentsFactory.createMeterProtocol(this, prtcl, "");
            meterInfo = new Hes.Models.MeterInformationManager();
            invokeIdManager = new InvokeIdManager();
            invocationCounterUniCast = new Ciphering.AesGcmManagement.InvocationCounter();
            invocationCounterBroadCast = new Ciphering.AesGcmManagement.InvocationCounter();
        }
        /// <summary>
        /// This constructor builds no components and sets no connection manager, so
        /// invokeIdManager, meterProtcol and the rest stay null until intializeMeter is called and
        /// ConManager is assigned.
        /// </summary>
        public DlmsCosemMeter() { }
        #endregion
        #region fields
        /// <summary>
        /// When set, the meter sits behind a data concentrator: Dispose and locking are handed to
        /// that concentrator instead of this meter.
        /// </summary>
        private DlmsCosemDataConcentrator _parentDc = null;
        /// <summary>
        /// Service access point used in LLS/HLS wrappers. It starts at 1 and is replaced by the
        /// first entry that getSapAssignments reads.
        /// </summary>
        private ushort _Sap = 1;
        /// <summary>
        /// Makes Dispose(bool) run its cleanup at most once.
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// A semaphore with a count of 1, so only one holder at a time.
        /// checkWhetherMeterNeedToBeLocked hands it out for a stand-alone meter, and a
        /// concentrator's copy of it is shared by all meters under that concentrator.
        /// </summary>
        protected readonly SemaphoreSlim _mutex = new SemaphoreSlim(1);
       

        #endregion
        #region properties

        /// <summary>
        /// Passed to invokeIdManager.Next on every request; see autoClearInvokeId.
        /// </summary>
        private bool _autoClearInvokeId = false;
        private bool _selectiveAccessIsEnabled = true;
        /// <summary>
        /// Starts from the configured value. The LLS path and MakeLlsOrHlsAssociation check
        /// Common.ConfigurableConsts.dedicatedOrGlobal directly rather than this property.
        /// </summary>
        public virtual DedicatedOrGlobal DedicatedOrGlobal { get; set; } = Common.ConfigurableConsts.dedicatedOrGlobal;



        public virtual CosemApdus.Wrapper Wrapper { get; set; }

        public virtual IMeterProtocol meterProtcol { get; set; }
        public virtual Hes.Models.MeterDisconnectionMechanisms.IDisconnectionMechanism DisconnectionMechanism { get; set; } 

        public virtual InvokeIdManager invokeIdManager { get; set; }
        public virtual Ciphering.AesGcmManagement.InvocationCounter invocationCounterBroadCast { get; set; }
        public virtual Ciphering.AesGcmManagement.InvocationCounter invocationCounterUniCast { get; set; }
        public virtual SystemTitle systemTitle { get; set; }
       
        public virtual DlmsCosemDataConcentrator parentDc { get { return _parentDc; } set { _parentDc = value; } }
        public virtual ushort Sap { get { return _Sap; } set { _Sap = value; } }


        /// <summary>
        /// The current association's APDUs. A non-null accepted Aare together with an LLS/HLS Aarq
        /// is how MakeLlsOrHlsAssociation detects a live association. A normal Rlre lets
        /// ReleaseAssociation skip sending.
        /// </summary>
        public virtual AARQ_apdu Aarq { get; set; }
        public virtual AARE_apdu Aare { get; set; }
        public virtual RLRQ_apdu Rlrq { get; set; }
        public virtual RLRE_apdu Rlre { get; set; }
        public virtual bool dontRelease { get; set; }

       
        public virtual MeterComponentsFactory meterComponentsFactory { get; set; }
        
        #endregion
        


        /// <summary>
        /// The default does no handshake and ignores the stream. It returns this meter as an
        /// already completed task so overrides can add a real exchange.
        /// </summary>
        public virtual Task<DlmsCosemMeter> firstHandShake(System.IO.MemoryStream stream=null)
        {
            return Task.FromResult<DlmsCosemMeter>(this);
            
        }
        #region Mehod Used
        /// <summary>
        /// The meter-id attribute comes back as a hex string of ASCII codes and is converted to
        /// text before it becomes the logical device name. Any failure, including a failed read, is
        /// rethrown with an "MRID Reading Problem! " prefix.
        /// </summary>
        public async override Task<COSEMLogicalDeviceName> GetMrid()
        {
            try
            {

                string meterName = Contracts.Utility.ConvertHexStrToAsciiStr((string)await GetValueAsync(MeterObjectsInformation.COSEM_METER_ID));
                return this.assignMeterName(meterName);
            }
            catch (Exception ex) { throw new Exception("MRID Reading Problem! " + ex.Message); }
        }
        /// <summary>
        /// The system title is replaced only when one can be derived from the new name; if
        /// toSystemTitle gives null, the earlier systemTitle is kept while LogicalDeviceName still
        /// changes.
        /// </summary>
        public virtual COSEMLogicalDeviceName assignMeterName(string meterName)
        {
            try
            {
                LogicalDeviceName = new COSEMLogicalDeviceName(meterName);
                SystemTitle sysT = LogicalDeviceName.toSystemTitle();
                if (sysT != null) systemTitle = sysT;
                return LogicalDeviceName;
            }
            catch (Exception ex) { throw new Exception("MRID Assignment Problem! " + ex.Message); }
        }
        /// <summary>
        /// Reads the SAP assignment list attribute of the class-17 object and takes only its first
        /// entry. Its SAP becomes Sap and its logical device name is applied through
        /// assignMeterName, so a later LLS/HLS wrapper targets that SAP and name. An empty list
        /// throws. Messages nest: an empty list gives "Get SAP Problem SAP List Problem ".
        /// </summary>
        public virtual async Task<Classes.Class17Components.AsslistType> getSapAssignments()
        {
            try
            {
                var sapList = new Classes.Class17_Objects.SAP_Assignment_List();
                var obj = (Contracts.TLV[])await GetValueAsync(new CosemApdus.CosemApduBaseClasses.Cosem_Attribute_Descriptor(sapList.classId, sapList.instanceId, sapList.SAP_assignment_list.attribute));
                var res = Classes.Class17Components.AsslistType.fillByTlv(obj);
                if (res.asslist_elements.Length < 1)
                {
                    throw new Exception("SAP List Problem ");
                }
                this.Sap = res.asslist_elements[0].SAP;
                this.assignMeterName(res.asslist_elements[0].logicalDeviceName);
                return res;
            }
            catch (Exception ex) { throw new Exception("Get SAP Problem " + ex.Message); }
        }
        /// <summary>
        /// Reading the broadcast frame counter also loads it into invocationCounterBroadCast, so
        /// later broadcast ciphering continues from the meter's value. A reply whose boxed value is
        /// not a UInt32 fails the cast and is rethrown with the prefix.
        /// </summary>
        public virtual async Task<UInt32> GetSecurityFrameCounterBroadcastKeyAsync()
        {
            try
            {
                var fc = (UInt32)await GetValueAsync(MeterObjectsInformation.IDIS_Security_FRAME_COUNTER_BROADCAST_KEY);
                invocationCounterBroadCast.SetIC(fc);
                return fc;
            }
            catch (Exception ex) { throw new Exception("Security Frame Counter BroadCast Reading Problem! " + ex.Message); }
        }
        /// <summary>
        /// Same as the broadcast read but for unicast. MakeLlsOrHlsAssociationAsync calls this
        /// inside a public association so invocationCounterUniCast is synced before the ciphered
        /// association.
        /// </summary>
        public virtual async Task<UInt32> GetSecurityFrameCounterUnicastKeyAsync()
        {
            try
            {
                UInt32 fc = (UInt32)await GetValueAsync(MeterObjectsInformation.IDIS_Security_FRAME_COUNTER_UNICAST_KEY);
                invocationCounterUniCast.SetIC(fc);
                return fc;
            }
            catch (Exception ex) { throw new Exception("Security Frame Counter UniCast Reading Problem! " + ex.Message); }
        }
        /// <summary>
        /// Blocking twin of GetSecurityFrameCounterBroadcastKeyAsync; it uses GetValue and has the
        /// same side effect on invocationCounterBroadCast.
        /// </summary>
        public virtual UInt32 GetSecurityFrameCounterBroadcastKey()
        {
            try
            {
                var fc = (UInt32)GetValue(MeterObjectsInformation.IDIS_Security_FRAME_COUNTER_BROADCAST_KEY);
                invocationCounterBroadCast.SetIC(fc);
                return fc;
            }
            catch (Exception ex) { throw new Exception("Security Frame Counter BroadCast Reading Problem! " + ex.Message); }
        }
        /// <summary>
        /// Blocking twin of GetSecurityFrameCounterUnicastKeyAsync, used by
        /// MakeLlsOrHlsAssociation.
        /// </summary>
        public virtual UInt32 GetSecurityFrameCounterUnicastKey()
        {
            try
            {
                UInt32 fc = (UInt32)GetValue(MeterObjectsInformation.IDIS_Security_FRAME_COUNTER_UNICAST_KEY);
                invocationCounterUniCast.SetIC(fc);
                return fc;
            }
            catch (Exception ex) { throw new Exception("Security Frame Counter UniCast Reading Problem! " + ex.Message); }
        }
        /// <summary>
        /// Every failure, whether the read or the Int32 conversion, is swallowed and -1 is
        /// returned, so callers must treat -1 as "no value".
        /// </summary>
        public virtual async Task<int> GetGprsSignalStrength()
        {
            try
            {

                return Convert.ToInt32(await GetValueAsync(MeterObjectsInformation.COSEM_METER_GPS_SIGNAL_STRENGTH));
            }
            catch (Exception) { return -1; }
        }
        #region get_by_attr
        /// <summary>
        /// Takes a fresh invoke id and sends a confirmed, high-priority Get-Request-Normal for one
        /// attribute. A Data reply returns its TLV value directly. A block-transfer reply is
        /// completed by GetBlocksRecursiveAsync and merged into one value. Access-result and any
        /// other replies throw. Since the whole body is wrapped, messages stack: an access-result
        /// reply surfaces as "Reading Problem! Reading Problem! Data_Access_Result".
        /// </summary>
        public virtual async Task<Object> GetValueAsync(CosemApdus.CosemApduBaseClasses.Cosem_Attribute_Descriptor cosemAttrDiscriptor)
        {
            try
            {
                // The manager returns a wider type that is narrowed to the byte carried in the
                // invoke-id/priority field.
                byte invokeID = (byte)invokeIdManager.Next(autoClearInvokeId);
                CosemApdus.CosemApduBaseClasses.InvokeID_and_priority invokeID_and_priority = new CosemApdus.CosemApduBaseClasses.InvokeID_and_priority(invokeID, CosemApdus.CosemApduBaseClasses.Service_class.CONFIRMED, Priority.HIGH);
                CosemApdus.XdlmsApduChildren.Get_Request_Normal getNormalRequest = new CosemApdus.XdlmsApduChildren.Get_Request_Normal(invokeID_and_priority, cosemAttrDiscriptor, null, null);
                CosemApdus.APDU packet = await this.SendAndReceivePacketAsync(getNormalRequest);
                switch (packet.tag)
                {
                    case CosemApdus.TAG.Get_Response_Normal___Data:
                        return ((CosemApdus.XdlmsApduChildren.Get_Response_Normal___Data)packet).tlv.val;
                    case CosemApdus.TAG.Get_Response_Normal___Data_Access_Result:
                    case CosemApdus.TAG.Get_Response_With_DataBlock___data_access_result:
                        throw new Exception("Reading Problem! Data_Access_Result");
                    case CosemApdus.TAG.Get_Response_With_DataBlock___raw_data:
                        List<CosemApdus.XDLMS_APDU> blocks = await GetBlocksRecursiveAsync((CosemApdus.XDLMS_APDU)packet);
                        // The merge is keyed to Get_Request_Normal so the combined APDU is built
                        // as a raw-data datablock response, which the next line casts.
                        CosemApdus.XdlmsApduChildren.Get_Response_With_Datablock mergeBlocks = new Command.CommandReader().Combine_Get_Response_With_DataBlock(blocks, CosemApdus.TAG.Get_Request_Normal);
                        return ((CosemApdus.XdlmsApduChildren.Get_Response_With_DataBlock___raw_data)mergeBlocks).tlv.val;
                    default:
                        throw new Exception("Reading Problem! other Packets!");

                }
            }
            catch (Exception ex) { throw new Exception("Reading Problem! " + ex.Message); }
        }
        /// <summary>
        /// Blocking twin of GetValueAsync with the same invoke-id use, tag handling and message
        /// prefixing. It uses GetBlocksRecursive for block transfer.
        /// </summary>
        public virtual object GetValue(CosemApdus.CosemApduBaseClasses.Cosem_Attribute_Descriptor cosemAttrDiscriptor)
        {
            try
            {
                byte invokeID = (byte)invokeIdManager.Next(autoClearInvokeId);
                CosemApdus.CosemApduBaseClasses.InvokeID_and_priority invokeID_and_priority = new CosemApdus.CosemApduBaseClasses.InvokeID_and_priority(invokeID, CosemApdus.CosemApduBaseClasses.Service_class.CONFIRMED, Priority.HIGH);
                CosemApdus.XdlmsApduChildren.Get_Request_Normal getNormalRequest = new CosemApdus.XdlmsApduChildren.Get_Request_Normal(invokeID_and_priority, cosemAttrDiscriptor, null, null);
                CosemApdus.APDU packet = this.SendAndReceivePacket(getNormalRequest);
                switch (packet.tag)
                {
                    case CosemApdus.TAG.Get_Response_Normal___Data:
                        return ((CosemApdus.XdlmsApduChildren.Get_Response_Normal___Data)packet).tlv.val;
                    case CosemApdus.TAG.Get_Response_Normal___Data_Access_Result:
                    case CosemApdus.TAG.Get_Response_With_DataBlock___data_access_result:
                        throw new Exception("Reading Problem! Data_Access_Result");
                    case CosemApdus.TAG.Get_Response_With_DataBlock___raw_data:
                        List<CosemApdus.XDLMS_APDU> blocks = GetBlocksRecursive((CosemApdus.XDLMS_APDU)packet);
                        CosemApdus.XdlmsApduChildren.Get_Response_With_Datablock mergeBlocks = new Command.CommandReader().Combine_Get_Response_With_DataBlock(blocks, CosemApdus.TAG.Get_Request_Normal);
                        return ((CosemApdus.XdlmsApduChildren.Get_Response_With_DataBlock___raw_data)mergeBlocks).tlv.val;
                    default:
                        throw new Exception("Reading Problem! other Packets!");

                }
            }
            catch (Exception ex) { throw new Exception("Reading Problem! " + ex.Message); }
        }

        /// <summary>
        /// Collects the first datablock plus all following ones by looping Get-Request-Next with
        /// the first block's invoke id. If the first block is already the last, nothing more is
        /// sent. Requests carry 1, 2, 3, … and the reply to request n must carry block n+1, so
        /// after block 1 the request with 1 expects block 2. A wrong number resends the same
        /// request once. Two wrong replies for one block throw. A reply that is not a datablock
        /// response fails the cast.
        /// </summary>
        public virtual async Task<List<CosemApdus.XDLMS_APDU>> GetBlocksRecursiveAsync(CosemApdus.XDLMS_APDU previousReceivedPacket)
        {

            List<CosemApdus.XDLMS_APDU> res = new List<CosemApdus.XDLMS_APDU>() { previousReceivedPacket };
            CosemApdus.XdlmsApduChildren.Get_Response_With_Datablock previousBlock = (CosemApdus.XdlmsApduChildren.Get_Response_With_Datablock)previousReceivedPacket;
            CosemApdus.CosemApduBaseClasses.InvokeID_and_priority invokeID_and_priority = previousBlock.invokeID_and_priority;
            if (previousBlock.result.last_block) return res;
            // This counter starts at 1 because the first block is already in res; each request
            // acknowledges the block received last.
            uint blockNumber = 1;
            CosemApdus.XDLMS_APDU nextPacket;
            do
            {
                CosemApdus.XdlmsApduChildren.Get_Request_Next getNextPacket = new CosemApdus.XdlmsApduChildren.Get_Request_Next(invokeID_and_priority, blockNumber++);
                int retryForBlockNumber = 0;
                bool isCorrectBlockNumber;
                do
                {


                    nextPacket = (CosemApdus.XDLMS_APDU)await this.SendAndReceivePacketAsync(getNextPacket);
                    isCorrectBlockNumber = ((CosemApdus.XdlmsApduChildren.Get_Response_With_Datablock)nextPacket).result.block_number == getNextPacket.block_number + 1;
                    if (!isCorrectBlockNumber)
                    {
                        retryForBlockNumber++;

                    }

                } while (!isCorrectBlockNumber && retryForBlockNumber < 2);

                if (isCorrectBlockNumber) res.Add(nextPacket);
                else throw new Exception("Block number problem");

            } while (!((CosemApdus.XdlmsApduChildren.Get_Response_With_Datablock)nextPacket).result.last_block);

            return res;
        }

        /// <summary>
        /// Blocking twin of GetBlocksRecursiveAsync, with the same numbering, two-send limit and
        /// end condition, using SendAndReceivePacket.
        /// </summary>
        public virtual List<CosemApdus.XDLMS_APDU> GetBlocksRecursive(CosemApdus.XDLMS_APDU previousReceivedPacket)
        {

            List<CosemApdus.XDLMS_APDU> res = new List<CosemApdus.XDLMS_APDU>() { previousReceivedPacket };
            CosemApdus.XdlmsApduChildren.Get_Response_With_Datablock previousBlock = (CosemApdus.XdlmsApduChildren.Get_Response_With_Datablock)previousReceivedPacket;
            CosemApdus.CosemApduBaseClasses.InvokeID_and_priority invokeID_and_priority = previousBlock.invokeID_and_priority;
            if (previousBlock.result.last_block) return res;
            uint blockNumber = 1;
            CosemApdus.XDLMS_APDU nextPacket;
            do
            {
                CosemApdus.XdlmsApduChildren.Get_Request_Next getNextPacket = new CosemApdus.XdlmsApduChildren.Get_Request_Next(invokeID_and_priority, blockNumber++);
                int retryForBlockNumber = 0;
                bool isCorrectBlockNumber;
                do
                {


                    nextPacket = (CosemApdus.XDLMS_APDU)this.SendAndReceivePacket(getNextPacket);
                    isCorrectBlockNumber = ((CosemApdus.XdlmsApduChildren.Get_Response_With_Datablock)nextPacket).result.block_number == getNextPacket.block_number + 1;
                    if (!isCorrectBlockNumber)
                    {
                        retryForBlockNumber++;

                    }

                } while (!isCorrectBlockNumber && retryForBlockNumber < 2);

                if (isCorrectBlockNumber) res.Add(nextPacket);
                else throw new Exception("Block number problem");

            } while (!((CosemApdus.XdlmsApduChildren.Get_Response_With_Datablock)nextPacket).result.last_block);

            return res;

        }
        #endregion
        #endregion
        #region Association
        /// <summary>
        /// Dispatches to the association routine for the requested level. An enum value missing
        /// from the map throws KeyNotFoundException, and any exception, including a non-AARE reply,
        /// is turned into FailedToMakeAssociation with the message instead of being thrown.
        /// </summary>
        public virtual async Task<AssociationResult> AssociationAsync(AuthenticationTypeEnum authenticationType = AuthenticationTypeEnum.NoSecurityLn)
        {
            try
            {
                var assocMethods = new Dictionary<AuthenticationTypeEnum, Func<Task<AssociationResult>>>() {
                    { AuthenticationTypeEnum.NoSecurityLn, NoSecurityLnAssociationAsync },
                    { AuthenticationTypeEnum.LowLevelSecurityLn, LowLevelSecurityLnAssociationAsync },
                    { AuthenticationTypeEnum.HighLevelSecurityLn, HighLevelSecurityLnAsync}
                };
                return await assocMethods[authenticationType]();
            }
            catch (Exception ex) { return new AssociationResult() { result = AssociationResult.MeterAssociationResult.FailedToMakeAssociation, message = ex.Message }; }
        }
        /// <summary>
        /// Blocking twin of AssociationAsync with the same map and failure conversion.
        /// </summary>
        public virtual AssociationResult Association(AuthenticationTypeEnum authenticationType = AuthenticationTypeEnum.NoSecurityLn)
        {
            try
            {
                var assocMethods = new Dictionary<AuthenticationTypeEnum, Func<AssociationResult>>() {
                    { AuthenticationTypeEnum.NoSecurityLn, NoSecurityLnAssociation },
                    { AuthenticationTypeEnum.LowLevelSecurityLn, LowLevelSecurityLnAssociation },
                    { AuthenticationTypeEnum.HighLevelSecurityLn, HighLevelSecurityLn}
                };
                return assocMethods[authenticationType]();
            }
            catch (Exception ex) { return new AssociationResult() { result = AssociationResult.MeterAssociationResult.FailedToMakeAssociation, message = ex.Message }; }
        }
        
       
        #endregion

        #region virtual functions

        

        #region connectionFunctions
        /// <summary>
        /// Thin pass-through to the protocol object. catch/throw rethrows unchanged, so callers see
        /// the protocol's own exceptions.
        /// </summary>
        public virtual async Task<CosemApdus.APDU> SendAndReceivePacketAsync(CosemApdus.APDU sendingPacket)
        {
            try
            {
                return await this.meterProtcol.SendAndReceivePacketAsync(sendingPacket);
            }
            catch (Exception) { throw; }
        }
        /// <summary>
        /// Blocking pass-through to meterProtcol.SendAndReceivePacket.
        /// </summary>
        public virtual CosemApdus.APDU SendAndReceivePacket(CosemApdus.APDU sendingPacket)
        {
            try
            {
                return this.meterProtcol.SendAndReceivePacket(sendingPacket);
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Sends Specific Packet to Meter
        /// </summary>
        /// <param name="sendingPacket">Packet</param>
        public virtual async Task SendPacket(CosemApdus.APDU sendingPacket)
        {
            try
            {
                // Sends only; no reply is awaited here, so a matching GetPacket call is needed to
                // read one.
                await this.meterProtcol.SendPacketAsync(sendingPacket);
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Receives packet from internal connection streams
        /// </summary>
        public virtual async Task<CosemApdus.APDU> GetPacket()
        {
            try
            {

                // Returns whatever APDU the protocol delivers next.
                return await this.meterProtcol.GetPacketAsync();

            }
            catch (Exception ex) { throw ex; }
        }

        public virtual async Task<CosemApdus.APDU> GetSpecificPacket(string packetType)
        {
            try
            {
                // The packetType string is passed through as is to the protocol's filter.
                return await this.meterProtcol.GetSpecificTypePacketAsync(packetType);
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Raw byte send that bypasses APDU encoding.
        /// </summary>
        public virtual async Task sendBytes(List<byte> bytes)
        {
            try
            {
                 await this.meterProtcol.sendBytesAsync(bytes);
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Raw byte receive that is not parsed into an APDU.
        /// </summary>
        public virtual async Task<List<byte>> receiveBytes()
        {
            try
            {
                return await this.meterProtcol.receiveByteListAsync();
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Behind a concentrator, disposal goes to the concentrator and this meter's own ConManager
        /// and disposed flag are left untouched. A stand-alone meter kills its connections and
        /// suppresses finalization.
        /// </summary>
        public override void Dispose()
        {
            if(this.parentDc != null)
            {
                this.parentDc.Dispose();
            }
            else
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
        /// <summary>
        /// Idempotent: after the first call, disposed is true and later calls return at once.
        /// Connections are killed only when disposing is true, and the flag is set either way.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;
            if (disposing)
            {

                if (ConManager != null)
                {
                    ConManager.killTheConnections();
                }
            }
            disposed = true;
        }
        #endregion

        #region Association
        /// <summary>
        /// If a normal release response is already stored, it is cleared and true is returned
        /// without sending anything. Otherwise the stored Rlrq is sent. Aarq and Rlrq are cleared
        /// whether the release succeeds, is refused or throws, so MakeLlsOrHlsAssociation will not
        /// treat the old association as live. True means the meter reported a normal release
        /// reason.
        /// </summary>
        public virtual async Task<bool> ReleaseAssociationAsync()
        {
            try
            {
                if (this.Rlre != null)
                {
                    if (this.Rlre.releaseResponseReason == RLRE_apdu.ReleaseResponseReason.normal)
                    {
                        this.Rlre = null;
                        return true;
                    }
                }

                // The cast fails if the meter answers with anything but an RLRE. That lands in the
                // catch, which still clears the request state before rethrowing.
                this.Rlre = (RLRE_apdu)await this.SendAndReceivePacketAsync(this.Rlrq);
                this.Aarq = null;
                Rlrq = null;
                if (this.Rlre.releaseResponseReason == RLRE_apdu.ReleaseResponseReason.normal)
                {
                    return true;
                }
                
               
                return false;
            }
            catch (Exception ex) { this.Aarq = null;
                Rlrq = null; throw new Exception("Release Failed" + ex.Message); }
            
        }
        /// <summary>
        /// Blocking twin of ReleaseAssociationAsync with the same short-circuit and clearing rules.
        /// </summary>
        public virtual bool ReleaseAssociation()
        {
            try
            {
                if (this.Rlre != null)
                {
                    if (this.Rlre.releaseResponseReason == RLRE_apdu.ReleaseResponseReason.normal)
                    {
                        this.Rlre = null;
                        return true;
                    }
                }

                this.Rlre = (RLRE_apdu)this.SendAndReceivePacket(this.Rlrq);
                this.Aarq = null;
                Rlrq = null;
                if (this.Rlre.releaseResponseReason == RLRE_apdu.ReleaseResponseReason.normal)
                {
                    return true;
                }
                
              
                return false;
            }
            catch (Exception ex) { this.Aarq = null; this.Rlrq = null; throw new Exception("Release Failed" + ex.Message); }
        }
        /// <summary>
        /// Builds the transport wrapper through the factory from the client role name, meter name
        /// and SAP. additionalInfo is not forwarded.
        /// </summary>
        public virtual CosemApdus.Wrapper createWrapper(string publicOrmanagementClient, string meterName = "", ushort SapOfTheMeter = 1,string additionalInfo="")
        {
            return this.meterComponentsFactory.createWrapper(publicOrmanagementClient, meterName, SapOfTheMeter);
        }
        
        /// <summary>
        /// Opens a public-client association with no ciphering. An empty RLRQ is prepared for the
        /// later release, and Rlre is cleared so the next ReleaseAssociation really sends it
        /// instead of taking the stored-RLRE shortcut. On acceptance, a fully used invoke-id
        /// manager is replaced so the new association starts with free ids. Any other result is
        /// RejectedByMeter.
        /// </summary>
        public virtual async Task<AssociationResult> NoSecurityLnAssociationAsync()
        {
            
            Wrapper = createWrapper("PUBLIC_CLIENT");
            Model.AssociationModel publicAssocModel = new Model.AssociationModel() { AuthenticationType = Contracts.Enums.AuthenticationTypeEnum.NoSecurityLn };
            publicAssocModel.setApplicationContextName(Contracts.Enums.ApplicationContextNameEnum.Logical_Name_Referencing_No_Ciphering);
            Aarq = new AARQ_NoSecurity(publicAssocModel);
            Rlrq = new CosemApdus.AcseApduChildren.RLRQ.RLRQ_apdu();
            this.Aare = (AARE_apdu)await this.SendAndReceivePacketAsync(Aarq);
            Rlre = null;
            if (Aare.AssociationResult.AssociationResultEnum == Contracts.Enums.AssociationResultEnum.Accepted)
            {
                if(this.invokeIdManager.totallyBusy)
                {
                    this.invokeIdManager = new InvokeIdManager();
                }
                return new AssociationResult() { result = AssociationResult.MeterAssociationResult.Accepted };
            }
            return new AssociationResult() { result = AssociationResult.MeterAssociationResult.RejectedByMeter };

        }
        public virtual AssociationResult NoSecurityLnAssociation()
        {
           
            Wrapper = createWrapper("PUBLIC_CLIENT");
            Model.AssociationModel publicAssocModel = new Model.AssociationModel() { AuthenticationType = Contracts.Enums.AuthenticationTypeEnum.NoSecurityLn };
            publicAssocModel.setApplicationContextName(Contracts.Enums.ApplicationContextNameEnum.Logical_Name_Referencing_No_Ciphering);
            Aarq = new AARQ_NoSecurity(publicAssocModel);
            Rlrq = new CosemApdus.AcseApduChildren.RLRQ.RLRQ_apdu();
            this.Aare = (AARE_apdu)this.SendAndReceivePacket(Aarq);
            Rlre = null;
            if (Aare.AssociationResult.AssociationResultEnum == Contracts.Enums.AssociationResultEnum.Accepted)
            {
                if (this.invokeIdManager.totallyBusy)
                {
                    this.invokeIdManager = new InvokeIdManager();
                }
                return new AssociationResult() { result = AssociationResult.MeterAssociationResult.Accepted };
            }
            else
            {
                return new AssociationResult() { result = AssociationResult.MeterAssociationResult.RejectedByMeter };
            }

        }
        /// <summary>
        /// LLS needs the meter's password and a known LogicalDeviceName, since the management
        /// wrapper and the server system title both come from it. In dedicated mode the dedicated
        /// encryption key is copied into the initiate request. If ciphering is wanted but global
        /// keys are missing, the context setter fails and RejectedByHe is returned without anything
        /// being sent. The RLRQ reuses the AARQ's user information, so the release carries the same
        /// initiate request.
        /// </summary>
        public virtual async Task<AssociationResult> LowLevelSecurityLnAssociationAsync()
        {
           
            if (meterInfo.LlsPassword == null)
            {
                throw new Exception("LLS Password must have a valid value");
            }
            Wrapper = createWrapper("MANAGEMENT_CLIENT", LogicalDeviceName.DeviceName, Sap);
            Aarq = new AARQ_LLS(new Model.AssociationModel()
            {
                AuthenticationType = Contracts.Enums.AuthenticationTypeEnum.LowLevelSecurityLn,
                AuthenticationValue = meterInfo.LlsPassword
            }, ServerSystemTitleFactory.Instance.createServerSystemTitle(this.LogicalDeviceName).getServerSystemTitle().sysT);

            // This reads the process-wide configuration, not this meter's DedicatedOrGlobal
            // property.
            if (Common.ConfigurableConsts.dedicatedOrGlobal == DedicatedOrGlobal.DEDICATED)
            {
                if (((Ciphering.Model.Keys.Key)meterInfo.EK_DedicatedUnicast).encryptionKey == null)
                {
                    throw new Exception("Dedicated encryption key Password must have a valid value");
                }
                Aarq.userInformationAARQ.InitiateRequest.DedicatedKey = ((Ciphering.Model.Keys.Key)meterInfo.EK_DedicatedUnicast).encryptionKey;
            }
            // The first predicate asks whether ciphering should be used, which needs both the
            // global switch and the meter's flag. The second asks whether the global unicast
            // encryption and authentication keys are both present. A false result from the setter
            // stops the association.
            if(!Aarq.AssociationModel.setApplicationContextName(()=> Common.ConfigurableConsts.CipheringEnabled && meterInfo.CipheringEnabled, ()=> meterInfo.EK_GlobalUnicast != null && meterInfo.AK_GlobalUnicast != null))
            {
                return new AssociationResult() { result = AssociationResult.MeterAssociationResult.RejectedByHe, message = "Some Meter key(s) Informations are null in ciphering Mode. please fill in the meter key(s)" };
            }
            // Manufacturer hook that runs after the context name is set and before the RLRQ copies
            // the AARQ user information, so its changes reach both APDUs.
            initializeAarqIfNeeded();
            Rlrq = new CosemApdus.AcseApduChildren.RLRQ.RLRQ_apdu();
            Rlrq.userInformation = Aarq.userInformationAARQ;
            this.Aare = (AARE_apdu)await this.SendAndReceivePacketAsync(Aarq);
            Rlre = null;
            if (Aare.AssociationResult.AssociationResultEnum == Contracts.Enums.AssociationResultEnum.Accepted)
            {
                if (this.invokeIdManager.totallyBusy)
                {
                    this.invokeIdManager = new InvokeIdManager();
                }
                return new AssociationResult() { result = AssociationResult.MeterAssociationResult.Accepted };
            }
            return new AssociationResult() { result = AssociationResult.MeterAssociationResult.RejectedByMeter };

        }
        /// <summary>
        /// Blocking twin of LowLevelSecurityLnAssociationAsync with the same checks and order.
        /// </summary>
        public virtual AssociationResult LowLevelSecurityLnAssociation()
        {
           
            if (meterInfo.LlsPassword == null)
            {
                throw new Exception("LLS Password must have a valid value");
            }
            Wrapper = createWrapper("MANAGEMENT_CLIENT", LogicalDeviceName.DeviceName, Sap);
            Aarq = new AARQ_LLS(new Model.AssociationModel()
            {
                AuthenticationType = Contracts.Enums.AuthenticationTypeEnum.LowLevelSecurityLn,
                AuthenticationValue = meterInfo.LlsPassword
            }, ServerSystemTitleFactory.Instance.createServerSystemTitle(this.LogicalDeviceName).getServerSystemTitle().sysT);

            if (Common.ConfigurableConsts.dedicatedOrGlobal == DedicatedOrGlobal.DEDICATED)
            {
                if (((Ciphering.Model.Keys.Key)meterInfo.EK_DedicatedUnicast).encryptionKey == null)
                {
                    throw new Exception("Dedicated encryption key Password must have a valid value");
                }
                Aarq.userInformationAARQ.InitiateRequest.DedicatedKey = ((Ciphering.Model.Keys.Key)meterInfo.EK_DedicatedUnicast).encryptionKey;
            }
            if (!Aarq.AssociationModel.setApplicationContextName(() => Common.ConfigurableConsts.CipheringEnabled && meterInfo.CipheringEnabled, () => meterInfo.EK_GlobalUnicast != null && meterInfo.AK_GlobalUnicast != null))
            {
                return new AssociationResult() { result = AssociationResult.MeterAssociationResult.RejectedByHe, message = "Some Meter key(s) Informations are null in ciphering Mode. please fill in the meter key(s)" };
            }
            initializeAarqIfNeeded();
            Rlrq = new CosemApdus.AcseApduChildren.RLRQ.RLRQ_apdu();
            Rlrq.userInformation = Aarq.userInformationAARQ;
            Aare = (CosemApdus.AcseApduChildren.AARE.AARE_apdu)this.SendAndReceivePacket(Aarq);
            Rlre = null;
            if (Aare.AssociationResult.AssociationResultEnum == Contracts.Enums.AssociationResultEnum.Accepted)
            {
                if (this.invokeIdManager.totallyBusy)
                {
                    this.invokeIdManager = new InvokeIdManager();
                }
                return new AssociationResult() { result = AssociationResult.MeterAssociationResult.Accepted };
            }
            else
            {
                return new AssociationResult() { result = AssociationResult.MeterAssociationResult.RejectedByMeter };
            }

        }

        /// <summary>
        /// Builds the HLS AARQ for the management client and then lets the mechanism from
        /// HlsMechanismFactory run the exchange for this meter, passing whether ciphering applies.
        /// Unlike LLS, exceptions are caught here and returned as FailedToMakeAssociation. The
        /// invoke-id reset runs whatever result the mechanism returns.
        /// </summary>
        public virtual async Task<AssociationResult> HighLevelSecurityLnAsync()
        {
            try
            {
               
                Wrapper = createWrapper("MANAGEMENT_CLIENT", LogicalDeviceName.DeviceName, Sap);
                Aarq = new AARQ_HLS(new Model.AssociationModel()
                {
                    AuthenticationType = Contracts.Enums.AuthenticationTypeEnum.HighLevelSecurityLn,
                }, ServerSystemTitleFactory.Instance.createServerSystemTitle(this.LogicalDeviceName).getServerSystemTitle().sysT);

                var hlsMechanism = new Meter.AuthenticationMechanisms.HlsMechanismFactory().createAuthenticatioMechanism(this);
                var hlsAuthenticationMechanism = new Meter.AuthenticationMechanisms.HlsAuthenticationMechanism(hlsMechanism);
                var result = await hlsAuthenticationMechanism.makeAssociationAsync(this, new Model.AssociationModel(),Common.ConfigurableConsts.CipheringEnabled && meterInfo.CipheringEnabled);
                if (this.invokeIdManager.totallyBusy)
                {
                    this.invokeIdManager = new InvokeIdManager();
                }
                return result;

            }
            catch (Exception ex) { return new AssociationResult() { result = AssociationResult.MeterAssociationResult.FailedToMakeAssociation, message = ex.Message }; }




        }
        /// <summary>
        /// Blocking twin of HighLevelSecurityLnAsync, using makeAssociation.
        /// </summary>
        public virtual AssociationResult HighLevelSecurityLn()
        {
            try
            {
                
                Wrapper = createWrapper("MANAGEMENT_CLIENT", LogicalDeviceName.DeviceName, Sap);
                Aarq = new AARQ_HLS(new Model.AssociationModel()
                {
                    AuthenticationType = Contracts.Enums.AuthenticationTypeEnum.HighLevelSecurityLn,
                }, ServerSystemTitleFactory.Instance.createServerSystemTitle(this.LogicalDeviceName).getServerSystemTitle().sysT);

                var hlsMechanism = new Meter.AuthenticationMechanisms.HlsMechanismFactory().createAuthenticatioMechanism(this);
                var hlsAuthenticationMechanism = new Meter.AuthenticationMechanisms.HlsAuthenticationMechanism(hlsMechanism);
                var result = hlsAuthenticationMechanism.makeAssociation(this, new Model.AssociationModel(), Common.ConfigurableConsts.CipheringEnabled && meterInfo.CipheringEnabled);
                if (this.invokeIdManager.totallyBusy)
                {
                    this.invokeIdManager = new InvokeIdManager();
                }
                return result;

            }
            catch (Exception ex) { return new AssociationResult() { result = AssociationResult.MeterAssociationResult.FailedToMakeAssociation, message = ex.Message }; }



        }

        #region LLS_HLS_using_UDP
        /// <summary>
        /// Make LLS or HLS Association with meter if no association Exists
        /// </summary>
        /// <param name="byForce">If true,Association Made Even if 
        /// It is Previously Associatd</param>

        public virtual async Task<AssociationResult> MakeLlsOrHlsAssociationAsync(bool byForce=false)
        {
            try
            {
                if (!byForce)
                {
                    if (this.Aarq != null && this.Aare != null)
                    {
                        if ((Aarq.GetType() == typeof(AARQ_LLS) || Aarq.GetType() == typeof(AARQ_HLS))
                            && this.Aare.AssociationResult.AssociationResultEnum == AssociationResultEnum.Accepted)
                        {
                            return new AssociationResult() { result = AssociationResult.MeterAssociationResult.Accepted };
                        }

                    }
                }
                // Dedicated mode turns the global ciphering switch on for the whole process, so
                // every meter sees it from then on, not only this one.
                if(Common.ConfigurableConsts.dedicatedOrGlobal == DedicatedOrGlobal.DEDICATED)
                {
                    Common.ConfigurableConsts.CipheringEnabled = true;
                }
                if (Common.ConfigurableConsts.CipheringEnabled && meterInfo.CipheringEnabled)
                {
                    var publicAssociationResult = await this.AssociationAsync(AuthenticationTypeEnum.NoSecurityLn);
                    if (publicAssociationResult.result != AssociationResult.MeterAssociationResult.Accepted) return publicAssociationResult;

                    // The returned value is not used here; the call matters for its side effect of
                    // setting the unicast invocation counter before the ciphered association.
                    var fcUni = await this.GetSecurityFrameCounterUnicastKeyAsync();
                    await this.ReleaseAssociationAsync();
                }
               
                return await this.AssociationAsync(specifyAssociationLevel());

            }
            catch (Exception ex) { return new AssociationResult() { result = AssociationResult.MeterAssociationResult.FailedToMakeAssociation, message = ex.Message }; }
        }
        /// <summary>
        /// Make LLS or HLS Association with meter if no association Exists
        /// </summary>
        /// <param name="byForce">If true,Association Made Even if 
        /// It is Previously Associatd</param>
        public virtual AssociationResult MakeLlsOrHlsAssociation(bool byForce=false)
        {
            try
            {
                if (!byForce)
                {
                    if (this.Aarq != null && this.Aare != null)
                    {
                        if ((Aarq.GetType() == typeof(AARQ_LLS) || Aarq.GetType() == typeof(AARQ_HLS))
                            && this.Aare.AssociationResult.AssociationResultEnum == AssociationResultEnum.Accepted)
                        {
                            return new AssociationResult() { result = AssociationResult.MeterAssociationResult.Accepted };
                        }

                    }
                }
                if (Common.ConfigurableConsts.dedicatedOrGlobal == DedicatedOrGlobal.DEDICATED)
                {
                    Common.ConfigurableConsts.CipheringEnabled = true;
                }
                if (Common.ConfigurableConsts.CipheringEnabled && meterInfo.CipheringEnabled)
                {
                    var publicAssociationResult = this.Association(AuthenticationTypeEnum.NoSecurityLn);
                    if (publicAssociationResult.result != AssociationResult.MeterAssociationResult.Accepted) return publicAssociationResult;

                    var fcUni = GetSecurityFrameCounterUnicastKey();
                    this.ReleaseAssociation();
                }
                
                return this.Association(specifyAssociationLevel());

            }
            catch (Exception ex) { return new AssociationResult() { result = AssociationResult.MeterAssociationResult.FailedToMakeAssociation, message = ex.Message }; }
        }
        #endregion
        #endregion
        #region Executers
        /// <summary>
        /// Called when the meter answers with an exception response. It releases the association
        /// unless the packet that triggered it was itself a release request, which avoids sending
        /// another release in response to a failed release. Aare is cleared so the association is
        /// no longer seen as live, and the method always throws.
        /// </summary>
        internal virtual async Task ExceptionResponseReceived(CosemApdus.APDU sendingPacket)
        {
            if (sendingPacket.GetType() != typeof(RLRQ_apdu))
            {
                await this.ReleaseAssociationAsync();
            }
            this.Aare = null;
            throw new Exception("Exception Response Received");
        }
       

        /// <summary>
        /// The first TLV of the notification body's structure is read as the hex-encoded meter name
        /// and applied through assignMeterName. Any failure is swallowed, leaving the current name
        /// and system title unchanged.
        /// </summary>
        internal virtual void onDataNotification(CosemApdus.XdlmsApduChildren.DataNotification dataNotification_apdu)
        {
            try
            {
                this.assignMeterName(Contracts.Utility.ConvertHexStrToAsciiStr(((Contracts.TlvStruct)dataNotification_apdu.notificationBody.dataValue.val).tlvs[0].val.ToString()));
            }
            catch (Exception) {  }
        }
        #endregion
        #endregion
      

        #region LockProcess

        /// <summary>
        /// Always asks for locking. Meters behind one concentrator all lock on that concentrator's
        /// semaphore, so their traffic over the shared link is serialized. A stand-alone meter uses
        /// its own semaphore.
        /// </summary>
        public override Tuple<bool, Common.LockingClasses.ILockingClass> checkWhetherMeterNeedToBeLocked()
        {
            if(this.parentDc != null)
            {
                return new Tuple<bool, Common.LockingClasses.ILockingClass>(true, new Common.LockingClasses.SemaphoreSlimLockingClass(this.parentDc._mutex));
            }
            else
            {
                return new Tuple<bool, Common.LockingClasses.ILockingClass>(true, new Common.LockingClasses.SemaphoreSlimLockingClass(this._mutex));
            }
            
            
        }

        #endregion




        public override Common.LockingClasses.ILockingClass lockingClass { get ; set ; }

        #region onDisconnectionHandling


        /// <summary>
        /// Disconnect, time-out and wrapper-problem events are all handled by the mechanism the
        /// factory created in intializeMeter.
        /// </summary>
        public override void onDisconnect()
        {
            this.DisconnectionMechanism.onDisconnect();
        }

        public override void onTimeOut()
        {
            this.DisconnectionMechanism.onTimeOut();
        }
        /// <summary>
        /// Returns an already completed task with an empty string after notifying the mechanism.
        /// </summary>
        public virtual Task<string> onWrapperProblem()
        {
            this.DisconnectionMechanism.onWrapperProblem();
            return Task.FromResult<string>(String.Empty);
        }
        #endregion
        #region Methodolgies
        /// <summary>
        /// The default keeps an association open between operations; subclasses can return true to
        /// associate for each one.
        /// </summary>
        public virtual bool shouldMakeAssociationEachTime()
        {
            return false;
        }
        /// <summary>
        /// By Default Meter Can Consits upto 8 Reading Omis in One Request but here
        /// 400 Omis are allowed
        /// </summary>
        public virtual int MAX_NUMBER_OF_READINGS_IN_PER_REQUEST
        {
            // Fixed at 400 for this default meter; subclasses can override it.
            get { return 400; }
        }
        /// <summary>
        /// In lls association if the meter supports multiple reference the function returns 
        /// true else false
        /// </summary>
        public virtual bool isGetListEnabled()
        {
            // Reads the multiple-references bit from the conformance negotiated in Aare, so it
            // needs an association to have been made. A null Aare throws.
            if (Aare.UserInformation.InitiateResponse.NegotiatedConformance.multiple_references) return true;
            else return false;
        }
        /// <summary>
        /// Set list requests are not used by default
        /// </summary>
        public virtual bool isSetListEnabled()
        {
            return false;
        }
        public virtual bool isActionListEnabled()
        {
            return false;
        }
        public virtual void muteLogs()
        {
            this.meterProtcol.muteLogs();
        }

        public virtual void unMuteLogs()
        {
            this.meterProtcol.unMuteLogs();
        }
        /// <summary>
        /// Some tags come in unexpected time while we are getting our expected responses
        /// we must use this method to determine
        /// which packets are not what we are expecting and we use the this method to
        /// skip over them
        /// </summary>
        public virtual List<APDU_TAG> skippingApdus()
        {
            // A new list is built on each call, so callers may change it without affecting later
            // calls.
            return new List<APDU_TAG>() { APDU_TAG.data_notification, APDU_TAG.InformationReport };
        }
        #endregion
        #region methodology_nonvirtual
       /// <summary>
       /// All Invoke Ids are cleared after every packet
       /// </summary>
        public virtual bool autoClearInvokeId
        {
            // When true, the value handed to invokeIdManager.Next on each request asks for ids to
            // be cleared.
            get { return this._autoClearInvokeId; }
            set { this._autoClearInvokeId = value; }
        }
        /// <summary>
        /// selective Access Is Enabled means We Use our Process to Read omis
        /// with optimized methodolgy for selectively accessing over our Get_Normal_Request
        /// </summary>
        public virtual bool selectiveAccessIsEnabled
        {
            get { return _selectiveAccessIsEnabled; }
            set { this._selectiveAccessIsEnabled = value; }
        }
        /// <summary>
        /// Here what meter companies says may contradict with reality.
        /// thus if a manufacturer needs to change its authenticate methodology,then
        /// we need to implement this function
        /// </summary>
        public virtual void initializeAarqIfNeeded()
        {

        }
        /// <summary>
        /// Both retry counts are read from configuration on each access, so changes there apply at
        /// once.
        /// </summary>
        public virtual byte MaxRetryCountAsync
        {
            get { return Common.ConfigurableConsts.MaxRetryCountAsync; }
        }
        public virtual int GettingCorrectPacketRetryCount
        {
            get { return Common.ConfigurableConsts.GettingCorrectPacketRetryCount; }
        }
        /// <summary>
        /// sometimes meter manufacturers does not report correctly meter authentication level supported
        /// by the meters.Some reports all meters support high level security level.
        /// if all meters report this type of security level we should change Common.ConfigurableConsts.associationLevel
        /// </summary>
        public virtual AuthenticationTypeEnum specifyAssociationLevel()
        {
            // Any level other than LOWLEVEL in the configuration picks HLS.
            if (Common.ConfigurableConsts.associationLevel == AssociationLevel.LOWLEVEL)
            {
                return AuthenticationTypeEnum.LowLevelSecurityLn;
            }
            else return AuthenticationTypeEnum.HighLevelSecurityLn;
        }
        #endregion
     
        /// <summary>
        /// Returns an empty string when no logical device name has been assigned yet.
        /// </summary>
        public override string ToString()
        {
            if(this.LogicalDeviceName != null && this.LogicalDeviceName.DeviceName != null)
            {
                return this.LogicalDeviceName.DeviceName;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Comes from the negotiated initiate response in Aare, so it is only valid after an
        /// accepted association.
        /// </summary>
        public virtual ushort ServerMaxReceivePduSize
        {
            get
            {
                return Aare.UserInformation.InitiateResponse.ServerMaxReceivePduSize;
            }
        }

        /// <summary>
        /// Always returns the configured timeout, and assignments are ignored. The constructors
        /// read it before intializeMeter runs.
        /// </summary>
        public override int readTimeOut
        {
            get => Common.ConfigurableConsts.ReadTimeOut;
            set { }
        }
    }


}
