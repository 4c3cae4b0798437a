/*
 * Adapts the shared DlmsCosemMeter behaviour for one meter family, reached either directly or in a
 * transparent mode through a parent data concentrator. The first handshake associates with the
 * meter, reads its SAP assignments and asks MeterFactory for a concentrator object to return in
 * place of this meter. The meter's name is built from bytes of the registration heartbeat held in
 * byteBuffer, tried in this order: two fixed byte patterns, a table of individual SAP values, then
 * a serial number computed from the class version and physical address. Switching to and from
 * transparent mode rewires the wrapper, the protocol and meterInfo, and the meterInfo setter keeps
 * a backup of the meter's own information so that it survives while the concentrator's information
 * is borrowed.
 */
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Common.Specifications.Base.Meter;
using DALRETEC.Atomic.Core.Classes.Class17Components;
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.AARQ;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.RLRE;
using DALRETEC.Atomic.Core.DataConcentratorSpecific_Packets;
using DALRETEC.Atomic.Core.HeadEndModels.Meter.AuthenticationMechanisms;
using DALRETEC.Atomic.Core.HeadEndModels.Meter.DlmsCosemMeterChildren;
using DALRETEC.Atomic.Core.Model;
using Hes.Models;
using Hes.Models.TransportLayers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Utility = Contracts.Utility;
using ByteBuffer = DALRETEC.Atomic.Common.ByteBuffer;

namespace DALRETEC.Atomic.Core.HeadEndModels.Meter.DlmsCosemMeterChildren
{
    /// <summary>
    /// The members declared with new hide the base-class members of the same name rather than
    /// overriding them. Code that reaches this object through a DlmsCosemMeter reference reads the
    /// base copies, so these values are only seen through a LyeMeter reference.
    /// </summary>
    public class LyeMeter : DlmsCosemMeter
    {
        /// <summary>
        /// Fixed read timeout returned by readTimeOut for every instance of this class.
        /// </summary>
        private const int LYE_READ_TIMEOUT = 90000;
        /// <summary>
        /// Marker passed as additionalInfo to createWrapper, which then builds a wrapper addressed
        /// to the concentrator instead of the meter.
        /// </summary>
        public new const string CHECK_STATUS_REQUEST = "CHECK_STATUS_REQUEST";
        
        /// <summary>
        /// Set as a side effect of fillSerialByRegisterationHeartBit, according to the
        /// physical-address band the meter falls into.
        /// </summary>
        public new Contracts.Enums.ConnectedType connectedType { get; set; }
        /// <summary>
        /// Registration heartbeat bytes that GetMrid decodes into the logical device name.
        /// </summary>
        public new ByteBuffer byteBuffer { get; set; }
        /// <summary>
        /// Which concentrator link createWrapper passes on when it builds a concentrator wrapper;
        /// set by changeMeterModeToTransparentCheckStatusRequest.
        /// </summary>
        public new LyDc12DirectToMeterWrapper.PlcOrRs485 lyDc12_PlcOrRs485 { get; set; }
        /// <summary>
        /// Selects the wrapper kind in createWrapper and the behaviour of Dispose; it starts as
        /// None, so the base wrapper is used until transparent mode is entered.
        /// </summary>
        public new Contracts.DirectToMeterOrThroughDc directToMeterOrThroughDcOrNone = Contracts.DirectToMeterOrThroughDc.None;
        /// <summary>
        /// The meter's own information, kept by the meterInfo setter so that transparent mode can
        /// restore it after the parent concentrator's information has been borrowed.
        /// </summary>
        private MeterInformationManager backupMeterInfo = null;
        /// <summary>
        /// Creates a meter on an already accepted socket; the protocol defaults to the wrapper
        /// protocol.
        /// </summary>
        public LyeMeter(Socket metersocket, Contracts.ApplicationProtocol prtcl = Contracts.ApplicationProtocol.Wrapper)
            : base(metersocket, prtcl) { }
        /// <summary>
        /// The setter discards every value, so the timeout cannot be changed per instance.
        /// </summary>
        public override int readTimeOut
        {
            get
            {
                return LyeMeter.LYE_READ_TIMEOUT;
            }
            set { }
        }

        /// <summary>
        /// Creates a meter addressed by logical device name, IP address and port.
        /// </summary>
        public LyeMeter(string logicalDevName, IPAddress meterIp, int port, Contracts.ApplicationProtocol prtcl = Contracts.ApplicationProtocol.Wrapper)
            : base(logicalDevName, meterIp, port, prtcl) { }

        public LyeMeter() { }

        /// <summary>
        /// Associates, reads SAP assignments, lets MeterFactory build a concentrator, and then
        /// releases the association. The association level follows the global ciphering flag, and a
        /// rejected association throws out of this method. Nothing here reads the result of the
        /// release. When createDc returns null, the caller gets this meter back; otherwise it gets
        /// the new concentrator object.
        /// </summary>
        public override async Task<DlmsCosemMeter> firstHandShake(MemoryStream stream = null)
        {
            if (ConfigurableConsts.CipheringEnabled)
            {
                await CipheringHandShake();
            }
            else
            {
                await NonCipheredHandShake();
            }

            // The as cast yields null when the assignments come back as any other type, and that
            // null is passed to createDc.
            AsslistType asslistType = await getSapAssignments() as AsslistType;
            // ConManager must be a TcpListenerConnectionManager here, or the cast throws
            // InvalidCastException before any concentrator is created.
            DlmsCosemMeter retDc = new MeterFactory().createDc(((TcpListenerConnectionManager)ConManager).listenerSocket, meterInfo, asslistType, "LYE");
            bool release = await ReleaseAssociationAsync();
            if (retDc != null)
            {
                return retDc;
            }

            return this;                                                                 
        }

        /// <summary>
        /// Removes every NUL character before the base class handles the name; for example,
        /// "ABC\0\0" becomes "ABC".
        /// </summary>
        public override COSEMLogicalDeviceName assignMeterName(string meterName)
        {
            meterName = meterName.Replace("\0", "");
            return base.assignMeterName(meterName);
        }

        /// <summary>
        /// Public association without security, used by the first handshake when ciphering is off;
        /// any result other than Accepted is turned into an exception.
        /// </summary>
        protected virtual async Task NonCipheredHandShake()
        {
            if (((await AssociationAsync(Contracts.Enums.AuthenticationTypeEnum.NoSecurityLn)).result != AssociationResult.MeterAssociationResult.Accepted))
                throw new Exception("Public Association Failed.....");
        }

        /// <summary>
        /// Low-level-security association, used by the first handshake when ciphering is on; any
        /// result other than Accepted throws.
        /// </summary>
        protected virtual async Task CipheringHandShake()
        {
            if ((await AssociationAsync(Contracts.Enums.AuthenticationTypeEnum.LowLevelSecurityLn)).result != AssociationResult.MeterAssociationResult.Accepted)
                throw new Exception("LLS Association Failed.....");
        }
                        
        /// <summary>
        /// Decodes the name from byteBuffer, stores it in LogicalDeviceName and returns a task that
        /// has already completed. Any exception thrown by the decoder propagates synchronously to
        /// the caller.
        /// </summary>
        public override Task<COSEMLogicalDeviceName> GetMrid()
        {
            LogicalDeviceName = fillLogicalDeviceNameByRegisterationHeartBit(byteBuffer);
            return Task.FromResult(LogicalDeviceName);
        }
                
        /// <summary>
        /// Unless byForce is set, an existing association is reused when the stored request is
        /// exactly AARQ_LLS or AARQ_HLS and the response was Accepted. Because the check compares
        /// exact types, subclasses of those requests do not count. Any exception becomes a
        /// FailedToMakeAssociation result that carries the exception message, so this method does
        /// not throw. MakeLlsOrHlsAssociation repeats the same steps synchronously, and the two
        /// must be changed together.
        /// </summary>
        public override async Task<AssociationResult> MakeLlsOrHlsAssociationAsync(bool byForce = false)
        {
            try
            {
                if (byForce == false)
                    if (this.Aarq is object && this.Aare is object)
                    {
                        if (((this.Aarq.GetType() == typeof(AARQ_LLS) || this.Aarq.GetType() == typeof(AARQ_HLS)) && this.Aare.AssociationResult.AssociationResultEnum == Contracts.Enums.AssociationResultEnum.Accepted))
                        {
                            return new AssociationResult()
                            {
                                result = AssociationResult.MeterAssociationResult.Accepted
                            };
                        }
                    }

                // In GLOBAL mode the shared ciphering flag is switched on for the whole process,
                // not just for this meter.
                if (ConfigurableConsts.dedicatedOrGlobal == Consts.DedicatedOrGlobal.GLOBAL)
                {
                    ConfigurableConsts.CipheringEnabled = true;
                }

                AssociationResult assResult = await AssociationAsync(specifyAssociationLevel());

                // The unicast invocation counter restarts at 0 only after an accepted association,
                // and only when both the global flag and this meter's flag enable ciphering.
                if (assResult.result == AssociationResult.MeterAssociationResult.Accepted)
                    if (ConfigurableConsts.CipheringEnabled && meterInfo.CipheringEnabled)
                    {
                        invocationCounterUniCast.SetIC(0);
                    }

                return assResult;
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
        /// Synchronous twin of MakeLlsOrHlsAssociationAsync, with the same reuse check, the same
        /// GLOBAL override and the same invocation-counter reset.
        /// </summary>
        public override AssociationResult MakeLlsOrHlsAssociation(bool byForce = false)
        {
            try
            {
                if (byForce == false)
                    if (this.Aarq is object && this.Aare is object)
                    {
                        if (((this.Aarq.GetType() == typeof(AARQ_LLS) || this.Aarq.GetType() == typeof(AARQ_HLS)) && this.Aare.AssociationResult.AssociationResultEnum == Contracts.Enums.AssociationResultEnum.Accepted))
                        {
                            return new AssociationResult()
                            {
                                result = AssociationResult.MeterAssociationResult.Accepted
                            };
                        }
                    }

                if (ConfigurableConsts.dedicatedOrGlobal == Consts.DedicatedOrGlobal.GLOBAL)
                {
                    ConfigurableConsts.CipheringEnabled = true;
                }

                AssociationResult assResult = Association(specifyAssociationLevel());

                if (assResult.result == AssociationResult.MeterAssociationResult.Accepted)
                    if (ConfigurableConsts.CipheringEnabled && meterInfo.CipheringEnabled)
                    {
                        invocationCounterUniCast.SetIC(0);
                    }

                return assResult;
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
        /// Checks bytes 7 and 8 of the field byteBuffer against two fixed patterns and builds a
        /// 16-character name from the SAP held in bytes 9 and 10. If neither pattern matches, it
        /// tries the exceptionsMeter table, and then a name made from the serial that buf yields.
        /// Any failure is logged and rethrown, so the caller has to handle the exception. GetMrid
        /// passes byteBuffer itself, so in that call buf and byteBuffer are the same object.
        /// </summary>
        public virtual COSEMLogicalDeviceName fillLogicalDeviceNameByRegisterationHeartBit(ByteBuffer buf)
        {
            try
            {
                if (byteBuffer.bytes[7] == 0x16 && byteBuffer.bytes[8] == 0x09)
                {
                    var lower = byteBuffer.bytes[9];
                    var higher = byteBuffer.bytes[10];
                    // Bytes 9 and 10 are put into the list higher byte first before getUInt16
                    // reads them.
                    ushort sapTostr = new ByteBuffer(new List<byte>() { higher, lower }).getUInt16();
                    StringBuilder logicalDevName1 = new StringBuilder("LYECIR015000");
                    // The prefix has 12 characters, so the zero padding fills the name out to 16.
                    // For SAP 42: 16 - 2 - 12 = 2 zeros, giving "LYECIR0150000042". A five-digit
                    // SAP makes the remainder -1, so no padding is added and the name has 17
                    // characters.
                    var remaining1 = 16 - sapTostr.ToString().Length - logicalDevName1.Length;
                    while (remaining1 > 0)
                    {
                        logicalDevName1.Append("0");
                        remaining1--;
                    }
                    return new COSEMLogicalDeviceName(logicalDevName1.Append(sapTostr.ToString()).ToString());
                }
                else if (byteBuffer.bytes[7] == 0x00 && byteBuffer.bytes[8] == 0x78)
                {
                    var lower = byteBuffer.bytes[9];
                    var higher = byteBuffer.bytes[10];
                    ushort sapTostr = new ByteBuffer(new List<byte>() { higher, lower }).getUInt16();

                    // The three appends build a 12-character prefix, so the padding that follows
                    // works exactly as in the first branch.
                    StringBuilder logicalDevName2 = new StringBuilder("LYECIR9");

                    logicalDevName2.Append("4");

                    logicalDevName2.Append("7800");


                    var remaining = 16 - logicalDevName2.Length - sapTostr.ToString().Length;
                    while (remaining > 0)
                    {
                        logicalDevName2.Append("0");
                        remaining--;
                    }

                    logicalDevName2.Append(sapTostr.ToString());
                    return new COSEMLogicalDeviceName(logicalDevName2.ToString());

                }

                // Checked only when neither fixed pattern matched; a null result means the SAP is
                // not in the table.
                COSEMLogicalDeviceName logicalDevName = exceptionsMeter(byteBuffer);
                if (logicalDevName != null)
                {
                    return logicalDevName;
                }

                // The index checks on byteBuffer above come before this call because this call
                // reads buf by popping bytes from it.
                uint ser = fillSerialByRegisterationHeartBit(buf);

                StringBuilder logicalDevName3 = new StringBuilder();

                // The range tests run in order and the first match decides the prefix. For
                // example, serial 75000100 matches the first test, and the name becomes "LYE3IR18"
                // + "75000100" = "LYE3IR1875000100". A serial outside every range throws, and the
                // catch below logs it and rethrows it.
                if (ser >= 75000000 && ser <= 75004399)
                {
                    logicalDevName3.Append("LYE3IR18");
                }
                else if (ser >= 75004400 && ser <= 76999999)
                {
                    logicalDevName3.Append("LYE00407");
                }
                else if (ser >= 77000000 && ser <= 77999999)
                {
                    logicalDevName3.Append("LYE3IR18");
                }
                else if (ser >= 50000000 && ser <= 69999999)
                {
                    logicalDevName3.Append("LYE1IR18");
                }
                else if (ser >= 70000000 && ser <= 74000497)
                {
                    logicalDevName3.Append("LYE3IR18");
                }
                else if (ser >= 70000498 && ser <= 74000806)
                {
                    logicalDevName3.Append("LYE00307");
                }
                else if (ser >= 70000807 && ser <= 74000897)
                {
                    logicalDevName3.Append("LYE3IR18");
                }
                else if (ser >= 70000900 && ser <= 74999999)
                {
                    logicalDevName3.Append("LYE00307");
                }
                else
                {
                    StringBuilder strb = new StringBuilder(string.Format("Serial Unknown = {0}", ser));
                    throw new Exception(strb.ToString());
                }
                return new COSEMLogicalDeviceName(logicalDevName3.Append(ser).ToString());
            }
            catch (Exception ex)
            {
                StringBuilder strb = new StringBuilder(string.Format(ex.Message));
                DebugFileLogger logger = new DebugFileLogger();
                logger.logFilePath = "Jamie logicalDevName";
                logger.writeEntry(strb.ToString());
                throw ex;
            }
        }

        /// <summary>
        /// Looks up a fixed name for a meter whose bytes 7 and 8 match one more pattern, keyed by
        /// the SAP in bytes 9 and 10. It returns null when the pattern does not match, when the SAP
        /// is not listed, or when reading the buffer throws. In that way any failure sends the
        /// caller on to the serial-based name.
        /// </summary>
        private COSEMLogicalDeviceName exceptionsMeter(ByteBuffer byteBuffer)
        {
            try
            {
                if (byteBuffer.bytes[7] == 0x01 && byteBuffer.bytes[8] == 0x00)
                {
                    var lower = byteBuffer.bytes[9];
                    var higher = byteBuffer.bytes[10];
                    // Same higher-byte-first reassembly as in
                    // fillLogicalDeviceNameByRegisterationHeartBit.
                    ushort sapTostr = new ByteBuffer(new List<byte>() { higher, lower }).getUInt16();

                    switch (sapTostr)
                    {
                        case 3913: return new COSEMLogicalDeviceName("LYE3IR1850002913");
                        case 3854: return new COSEMLogicalDeviceName("LYE3IR1850002854");
                        case 3929: return new COSEMLogicalDeviceName("LYE3IR1850002929");
                        case 1201: return new COSEMLogicalDeviceName("LYE3IR1875000201");
                        case 3907: return new COSEMLogicalDeviceName("LYE3IR1850002907");
                        case 3617: return new COSEMLogicalDeviceName("LYE3IR1850002617");
                        case 3618: return new COSEMLogicalDeviceName("LYE3IR1850002618");
                        case 3619: return new COSEMLogicalDeviceName("LYE3IR1850002619");
                        case 3572: return new COSEMLogicalDeviceName("LYE3IR1850002572");
                        case 1002: return new COSEMLogicalDeviceName("LYE3IR1875000002");
                        case 3873: return new COSEMLogicalDeviceName("LYE3IR1850002873");
                        case 3892: return new COSEMLogicalDeviceName("LYE3IR1850002892");
                        case 3616: return new COSEMLogicalDeviceName("LYE3IR1850002616");
                        case 3853: return new COSEMLogicalDeviceName("LYE3IR1850002853");
                        case 3649: return new COSEMLogicalDeviceName("LYE3IR1850002649");
                        case 3648: return new COSEMLogicalDeviceName("LYE3IR1850002648");
                        case 3874: return new COSEMLogicalDeviceName("LYE3IR1850002874");
                        case 3846: return new COSEMLogicalDeviceName("LYE3IR1850002846");
                        case 3851: return new COSEMLogicalDeviceName("LYE3IR1850002851");
                        case 3847: return new COSEMLogicalDeviceName("LYE3IR1850002847");
                        case 3895: return new COSEMLogicalDeviceName("LYE3IR1850002895");
                        case 3894: return new COSEMLogicalDeviceName("LYE3IR1850002894");
                        case 1008: return new COSEMLogicalDeviceName("LYE3IR1875000008");
                        case 1013: return new COSEMLogicalDeviceName("LYE3IR1875000013");
                        case 1028: return new COSEMLogicalDeviceName("LYE3IR1875000028");
                        case 1029: return new COSEMLogicalDeviceName("LYE3IR1875000029");
                        case 1030: return new COSEMLogicalDeviceName("LYE3IR1875000030");
                        case 1035: return new COSEMLogicalDeviceName("LYE3IR1875000035");
                        case 3908: return new COSEMLogicalDeviceName("LYE3IR1850002908");
                        case 3888: return new COSEMLogicalDeviceName("LYE3IR1850002888");
                        case 1034: return new COSEMLogicalDeviceName("LYE3IR1875000034");
                        case 1001: return new COSEMLogicalDeviceName("LYE3IR1875000001");
                        case 1203: return new COSEMLogicalDeviceName("LYE3IR1875000203");
                        case 3910: return new COSEMLogicalDeviceName("LYE3IR1850002910");
                        case 3911: return new COSEMLogicalDeviceName("LYE3IR1850002911");
                        case 3930: return new COSEMLogicalDeviceName("LYE3IR1850002930");
                        case 3931: return new COSEMLogicalDeviceName("LYE3IR1850002931");
                        case 3935: return new COSEMLogicalDeviceName("LYE3IR1850002935");
                        case 3896: return new COSEMLogicalDeviceName("LYE3IR1850002896");
                        case 3881: return new COSEMLogicalDeviceName("LYE3IR1850002881");
                        case 3809: return new COSEMLogicalDeviceName("LYE3IR1850002809");
                        case 3924: return new COSEMLogicalDeviceName("LYE3IR1850002924");
                        case 1046: return new COSEMLogicalDeviceName("LYE3IR1875000046");
                        case 3849: return new COSEMLogicalDeviceName("LYE3IR1850002849");
                        case 1000: return new COSEMLogicalDeviceName("LYE3IR1875000000");
                        case 3925: return new COSEMLogicalDeviceName("LYE3IR1850002925");
                        case 3906: return new COSEMLogicalDeviceName("LYE3IR1850002906");
                        case 3883: return new COSEMLogicalDeviceName("LYE3IR1850002883");
                        case 3914: return new COSEMLogicalDeviceName("LYE3IR1850002914");
                        case 3937: return new COSEMLogicalDeviceName("LYE3IR1850002937");
                        case 3848: return new COSEMLogicalDeviceName("LYE3IR1850002848");
                        case 3800: return new COSEMLogicalDeviceName("LYE3IR1850002800");
                        case 3857: return new COSEMLogicalDeviceName("LYE3IR1850002857");
                        case 3875: return new COSEMLogicalDeviceName("LYE3IR1850002875");
                        case 3923: return new COSEMLogicalDeviceName("LYE3IR1850002923");
                        case 3855: return new COSEMLogicalDeviceName("LYE3IR1850002855");
                        case 3898: return new COSEMLogicalDeviceName("LYE3IR1850002898");
                        case 3877: return new COSEMLogicalDeviceName("LYE3IR1850002877");
                        case 3876: return new COSEMLogicalDeviceName("LYE3IR1850002876");
                        case 3844: return new COSEMLogicalDeviceName("LYE3IR1850002844");
                        case 3859: return new COSEMLogicalDeviceName("LYE3IR1850002859");
                        case 3891: return new COSEMLogicalDeviceName("LYE3IR1850002891");
                        case 1044: return new COSEMLogicalDeviceName("LYE3IR1875000044");
                        case 3936: return new COSEMLogicalDeviceName("LYE3IR1850002936");
                        case 3933: return new COSEMLogicalDeviceName("LYE3IR1850002933");
                        case 15918: return new COSEMLogicalDeviceName("LYE3IR1850002901");
                        case 15981: return new COSEMLogicalDeviceName("LYE3IR1850002964");
                        case 15982: return new COSEMLogicalDeviceName("LYE3IR1850002965");
                        case 15983: return new COSEMLogicalDeviceName("LYE3IR1850002966");
                        case 15984: return new COSEMLogicalDeviceName("LYE3IR1850002967");
                        case 15985: return new COSEMLogicalDeviceName("LYE3IR1850002968");
                        case 15986: return new COSEMLogicalDeviceName("LYE3IR1850002969");
                        case 15975: return new COSEMLogicalDeviceName("LYE3IR1850002958");
                        case 15976: return new COSEMLogicalDeviceName("LYE3IR1850002959");
                        case 15977: return new COSEMLogicalDeviceName("LYE3IR1850002960");
                        case 15978: return new COSEMLogicalDeviceName("LYE3IR1850002961");
                        case 15979: return new COSEMLogicalDeviceName("LYE3IR1850002962");
                        case 15980: return new COSEMLogicalDeviceName("LYE3IR1850002963");
                        case 15328: return new COSEMLogicalDeviceName("LYE3IR1850002811");


                        // Unlisted SAPs fall through to the serial-number path in the caller.
                        default:
                            return null;
                    }
                }
            }
            catch (Exception ex)
            { }

            return null;
        }

        /// <summary>
        /// Pops 8 bytes, then reads one class-version byte and two physical-address bytes. It maps
        /// the address into one of four bands; each band sets connectedType and adds a base offset.
        /// Because the reads pop bytes, buf is consumed by this call. An address outside every band
        /// throws an exception whose text includes a readable form of the whole buffer, taken
        /// before any bytes were popped; the catch logs it and rethrows.
        /// </summary>
        public virtual UInt32 fillSerialByRegisterationHeartBit(ByteBuffer buf)
        {
            try
            {
                var readableStr = buf.ToString();
                buf.popBytes(8);
                var classVer = buf.popUInt8();
                var higherPartSer = Utility.GetHigherNibble(classVer);
                var lowerPartSer = Utility.GetLowerNibble(classVer);
                // The two parts of the byte returned by Utility are combined as decimal digits;
                // parts 1 and 2 give class version 12.
                int classVersion = higherPartSer * 10 + lowerPartSer;
                var lowerPhysicalAddressBits = buf.popUInt8();
                var higherPhysicalAddressBits = buf.popUInt8();

                ushort physicalAddress = new ByteBuffer(new List<byte>() { higherPhysicalAddressBits, lowerPhysicalAddressBits }).getUInt16();
                int rdn = 0;
                uint serial = 0;
                // Worked example: address 20 with class version 12 gives rdn = 20 - 17 = 3, so
                // serial = 12000 * 12 + 3 + 50000000 = 50144003. The per-class step in each band
                // matches that band's width (12000, 2500, 1000 and 500 addresses), so the rdn
                // values of one class version fill a block without overlapping the next.
                if (physicalAddress >= 17 && physicalAddress <= 12016)
                {
                    connectedType = Contracts.Enums.ConnectedType.SinglePhase;
                    rdn = (physicalAddress - 17);
                    serial = (UInt32)((12000 * classVersion) + rdn + 50000000);

                }
                else if (physicalAddress >= 12017 && physicalAddress <= 14516)
                {
                    connectedType = Contracts.Enums.ConnectedType.DC;
                    rdn = (physicalAddress - 12017);
                    serial = (UInt32)((2500 * classVersion) + rdn + 70000000);
                }
                else if (physicalAddress >= 14517 && physicalAddress <= 15516)
                {
                    connectedType = Contracts.Enums.ConnectedType.CT;
                    rdn = (physicalAddress - 14517);
                    serial = (UInt32)((1000 * classVersion) + rdn + 75000000);
                }
                else if (physicalAddress >= 15517 && physicalAddress <= 16016)
                {
                    connectedType = Contracts.Enums.ConnectedType.CTPT;
                    rdn = (physicalAddress - 15517);
                    serial = (UInt32)((500 * classVersion) + rdn + 77000000);

                }
                else
                {
                    StringBuilder strb = new StringBuilder(string.Format("physicalAddress = {0} unknown for serial recognize and stream is : {1}", physicalAddress, readableStr));
                    throw new Exception(strb.ToString());
                }
                return serial;
            }
            catch (Exception ex)
            {
                StringBuilder strb = new StringBuilder(string.Format(ex.Message));
                DebugFileLogger logger = new DebugFileLogger();
                logger.logFilePath = "Jamie Serial";
                logger.writeEntry(strb.ToString());
                throw ex;
            }
        }

        /// <summary>
        /// Builds a management-client wrapper addressed to this meter's logical name and SAP. It
        /// then sets an HLS request that carries the server system title and runs the HLS mechanism
        /// built by HlsMechanismFactory for this meter. Ciphering is requested only when both the
        /// global flag and the meter's flag are on. Exceptions become a FailedToMakeAssociation
        /// result.
        /// </summary>
        public override async Task<AssociationResult> HighLevelSecurityLnAsync()
        {
            try
            {
                this.Wrapper = createWrapper("MANAGEMENT_CLIENT", this.LogicalDeviceName.DeviceName, Sap);
                Aarq = new AARQ_HLS(new AssociationModel()
                {
                    AuthenticationType = Contracts.Enums.AuthenticationTypeEnum.HighLevelSecurityLn
                }, ServerSystemTitleFactory.Instance.createServerSystemTitle(LogicalDeviceName).getServerSystemTitle().sysT);


                var mech = new HlsMechanismFactory().createAuthenticatioMechanism(this);

                HlsAuthenticationMechanism _mech = new HlsAuthenticationMechanism(mech);

                AssociationResult result = await _mech.makeAssociationAsync(this, new AssociationModel(), ConfigurableConsts.CipheringEnabled && meterInfo.CipheringEnabled);
                // A manager whose invoke IDs are all in use is replaced with a fresh one, so that
                // later requests can still get an ID.
                if (this.invokeIdManager.totallyBusy)
                {
                    this.invokeIdManager = new InvokeIdManager();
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
        /// Synchronous twin of HighLevelSecurityLnAsync; keep the two in step.
        /// </summary>
        public override AssociationResult HighLevelSecurityLn()
        {
            try
            {
                this.Wrapper = createWrapper("MANAGEMENT_CLIENT", this.LogicalDeviceName.DeviceName, Sap);
                Aarq = new AARQ_HLS(new AssociationModel()
                {
                    AuthenticationType = Contracts.Enums.AuthenticationTypeEnum.HighLevelSecurityLn
                }, ServerSystemTitleFactory.Instance.createServerSystemTitle(LogicalDeviceName).getServerSystemTitle().sysT);


                var mech = new HlsMechanismFactory().createAuthenticatioMechanism(this);

                HlsAuthenticationMechanism _mech = new HlsAuthenticationMechanism(mech);

                AssociationResult result = _mech.makeAssociation(this, new AssociationModel(), ConfigurableConsts.CipheringEnabled && meterInfo.CipheringEnabled);
                if (this.invokeIdManager.totallyBusy)
                {
                    this.invokeIdManager = new InvokeIdManager();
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
        /// No release request is sent here. The task result is true whenever reading Rlre does not
        /// throw, whatever the release reason is. Only when that read throws are Aarq and Rlrq
        /// cleared and false returned. Because Aarq usually survives, MakeLlsOrHlsAssociationAsync
        /// can go on reusing the association afterwards.
        /// </summary>
        public override Task<bool> ReleaseAssociationAsync()
        {
            try
            {
                if (this.Rlre is object)
                {
                    if (this.Rlre.releaseResponseReason == RLRE_apdu.ReleaseResponseReason.normal)
                    {
                        return Task.FromResult(true);
                    }
                }
                return Task.FromResult(true);
            }
            catch (Exception)
            {
            }
            this.Aarq = null;
            this.Rlrq = null;
            return Task.FromResult(false);
        }
        /// <summary>
        /// Synchronous twin of ReleaseAssociationAsync, with the same results.
        /// </summary>
        public override bool ReleaseAssociation()
        {
            try
            {
                if (this.Rlre is object)
                {
                    if (this.Rlre.releaseResponseReason == RLRE_apdu.ReleaseResponseReason.normal)
                    {
                        return true;
                    }
                }
                return true;
            }
            catch (Exception)
            {
            }
            this.Aarq = null;
            this.Rlrq = null;
            return false;
        }

        /// <summary>
        /// In transparent mode this builds a concentrator wrapper through the link chosen in
        /// lyDc12_PlcOrRs485. With CHECK_STATUS_REQUEST the wrapper is addressed to the
        /// concentrator and gets the true flag; any other value addresses the meter and gets false.
        /// In that mode the name always comes from LogicalDeviceName, and the meterName argument is
        /// ignored. In every other mode the base wrapper is built, and additionalInfo is dropped.
        /// </summary>
        public override Wrapper createWrapper(string publicOrmanagementClient, string meterName = "", ushort SapOfTheMeter = 1, string additionalInfo = "")
        {
            if (directToMeterOrThroughDcOrNone == Contracts.DirectToMeterOrThroughDc.NotDirectToMeter)
            {
                switch (additionalInfo)
                {
                    case CHECK_STATUS_REQUEST:
                        return meterComponentsFactory.createLyDc12Wrapper(publicOrmanagementClient, LogicalDeviceName.DeviceName, SapOfTheMeter, lyDc12_PlcOrRs485, LyDc12DirectToMeterWrapper.DcOrMeter.Dc, true);
                    default:
                        return meterComponentsFactory.createLyDc12Wrapper(publicOrmanagementClient, LogicalDeviceName.DeviceName, SapOfTheMeter, lyDc12_PlcOrRs485, LyDc12DirectToMeterWrapper.DcOrMeter.Meter, false);
                }
            }
            else
            {
                return base.createWrapper(publicOrmanagementClient, meterName, SapOfTheMeter, "");
            }

        }

        /// <summary>
        /// Order matters: createWrapper reads the link and the mode, so both are set before the
        /// wrapper is built. meterInfo is then restored from the backup, which replaces any
        /// information borrowed from the concentrator. The protocol is rebuilt with the "LYDC12"
        /// variant. LogicalDeviceName must already be set, or the wrapper call throws.
        /// </summary>
        public void changeMeterModeToTransparentCheckStatusRequest(LyDc12DirectToMeterWrapper.PlcOrRs485 plcOrRs485)
        {
            try
            {
                lyDc12_PlcOrRs485 = plcOrRs485;
                directToMeterOrThroughDcOrNone = Contracts.DirectToMeterOrThroughDc.NotDirectToMeter;
                meterInfo = backupMeterInfo;
                Wrapper = createWrapper("MANAGEMENT_CLIENT", LogicalDeviceName.DeviceName, Sap, CHECK_STATUS_REQUEST);
                meterProtcol = meterComponentsFactory.createMeterProtocol(this, Contracts.ApplicationProtocol.Wrapper, "LYDC12");
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Every set stores the value in the base class. The backup is refreshed only when the
        /// value is not the very same object as the parent concentrator's meterInfo, so borrowing
        /// the concentrator's information never overwrites the meter's own copy.
        /// </summary>
        public override MeterInformationManager meterInfo
        {
            get
            {
                return base.meterInfo;
            }
            set
            {
                base.meterInfo = value;
                // This is a reference comparison, so a separate object with equal contents still
                // updates the backup.
                if (parentDc is object && (object)parentDc.meterInfo == (object)value)
                    return;
                backupMeterInfo = base.meterInfo;
            }
        }

        /// <summary>
        /// Returns to communication through the concentrator and borrows its meterInfo; thanks to
        /// the setter check, the backup is kept. parentDc must be set, or reading its meterInfo
        /// throws NullReferenceException. Unlike the transparent switch, the wrapper is not rebuilt
        /// here; only the protocol is recreated, with an empty variant.
        /// </summary>
        public void resetFromTransparentMode()
        {
            try
            {
                directToMeterOrThroughDcOrNone = Contracts.DirectToMeterOrThroughDc.Throuth_Dc;
                meterInfo = parentDc.meterInfo;
                meterProtcol = meterComponentsFactory.createMeterProtocol(this, Contracts.ApplicationProtocol.Wrapper, "");
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// A meter that has a parent concentrator always re-associates, whatever the base class
        /// decides.
        /// </summary>
        public override bool shouldMakeAssociationEachTime()
        {
            return base.shouldMakeAssociationEachTime() || parentDc is object;
        }

        /// <summary>
        /// Reads the pending bytes and returns them as a hex string, so that the caller can inspect
        /// the unexpected frame; any receive error propagates.
        /// </summary>
        public override async Task<string> onWrapperProblem()
        {
            try
            {
                string readableString = Utility.ConvertToHexStringWithout((await receiveBytes()).ToArray());
                return readableString;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void onTimeOut()
        {
            base.onTimeOut();
        }

        /// <summary>
        /// With a parent concentrator, transparent mode leaves everything undisposed, while any
        /// other mode disposes the concentrator instead of this object. Only a meter without a
        /// parent disposes itself and suppresses finalization.
        /// </summary>
        public override void Dispose()
        {
            if (parentDc is object)
            {
                if (directToMeterOrThroughDcOrNone == Contracts.DirectToMeterOrThroughDc.NotDirectToMeter)
                {
                    return;
                }
                else
                {
                    parentDc.Dispose();
                }
            }
            else
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
    }
}
