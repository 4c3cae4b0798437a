/*
 * Builds and parses the transparent header that a data concentrator puts around traffic for itself
 * or for a meter. toByteList lays out the link type, the target, a length-prefixed logical device
 * name, an optional four-byte inner meter header and a status byte. It then prepends the base
 * eight-byte wrapper, whose length covers all of that plus the payload. readWrapperAsync reads the
 * same layout back in stages and uses the version and the byte after the name to decide how much
 * more to read. The set methods return this so calls can be chained.
 */
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.WrapperBasedChildren;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.DataConcentratorSpecific_Packets
{ 
    // These is used for Direct to Meter connection for LY-DC
    public class LyDc12DirectToMeterWrapper : Wrapper
    {
        public enum PlcOrRs485
        {
            Plc = 1 ,
            Rs485 = 2 ,
        }
        public enum DcOrMeter
        {
            Dc=1 ,
            Meter = 2 ,
        }
        /// <summary>
        /// Version written by both constructors, and one of the two versions readWrapperAsync
        /// accepts.
        /// </summary>
        public const ushort TRANSPARENT_VERSION = 0x3A00;
        private const int INDEX_OF_LAST_BYTE_OF_METER_LOGICAL_NAME = 26;
        /// <summary>
        /// Byte count of the inner meter header: it is added to dataLength in the written frame
        /// length and read as extra bytes after a frame length.
        /// </summary>
        private const int LEN_METER_WRAPPER = 4;
        private DcOrMeter _dcOrMeter;
        /// <summary>
        /// True drops the inner meter header so toByteList writes none; false installs one with the
        /// given source port and destination 1.
        /// </summary>
        public LyDc12DirectToMeterWrapper setCheckStatusRequest(bool checkStatusRequest , ushort sourcePort)
        {
            if(checkStatusRequest)
            {
                meterWrapper = null;
            }
            else
            {
                meterWrapper = new Wrapper(0, sourcePort, 0x0001);
            }
            return this;
        }
        public PlcOrRs485 plcOrRs485 { get; set; }
        public LyDc12DirectToMeterWrapper setDcOrMeter(DcOrMeter dcOrMeter)
        {
            this._dcOrMeter = dcOrMeter;
            return this;
        }
        public string logicalDevName { get; set; }
        public Wrapper meterWrapper { get; set; }
        /// <summary>
        /// Written as the last header byte; after a read it holds 0 or 1 when that byte was a
        /// status rather than a frame length.
        /// </summary>
        private byte _status = 0;
        public byte status
        {
            get { return _status; }
            set { _status = value; }
        }
        public LyDc12DirectToMeterWrapper(ushort sPort , ushort dPort , PlcOrRs485 plcOrRs485 , DcOrMeter dcOrMeter , string logicalDevName , Wrapper meterWrapper=null) :
            base(TRANSPARENT_VERSION , sPort , dPort )
        {
            this.plcOrRs485 = plcOrRs485;
            this._dcOrMeter = dcOrMeter;
            this.logicalDevName = logicalDevName;
            this.meterWrapper = meterWrapper;
        }
        public LyDc12DirectToMeterWrapper(ushort sPort, ushort dPort, PlcOrRs485 plcOrRs485, DcOrMeter dcOrMeter, string logicalDevName,
            ushort lenOfData , Wrapper meterWrapper = null) :
            base(TRANSPARENT_VERSION, sPort, dPort,lenOfData)
        {
            this.plcOrRs485 = plcOrRs485;
            this._dcOrMeter = dcOrMeter;
            this.logicalDevName = logicalDevName;
            this.meterWrapper = meterWrapper;
        }
        
        /// <summary>
        /// dataLength is the size of the payload that follows the header; it is not pushed here but
        /// is counted into both length fields.
        /// </summary>
        public override List<byte> toByteList(UInt16 dataLength)
        {
            try
            {
                ByteBuffer bytes = new ByteBuffer();
                bytes.pushEnum(this.plcOrRs485, ByteBuffer.BeginEnd.end);
                bytes.pushEnum(this._dcOrMeter, ByteBuffer.BeginEnd.end);
                List<byte> asciiStringBytes = Contracts.Utility.FillBytesbyAsciiString(this.logicalDevName);
                byte lenLogicalDevName = Convert.ToByte(asciiStringBytes.Count());
                bytes.pushUInt8(lenLogicalDevName, ByteBuffer.BeginEnd.end);
                bytes.pushBytes(asciiStringBytes, ByteBuffer.BeginEnd.end);
                // The inner header is written only for meter targets that have one, so a Dc target
                // or a check-status request goes without it.
                if (this._dcOrMeter == DcOrMeter.Meter && this.meterWrapper != null)
                {
                    // This is one byte, so dataLength + 4 keeps only its low 8 bits; the two ports
                    // are likewise cut to their low bytes.
                    bytes.pushUInt8((byte)(dataLength + 4), ByteBuffer.BeginEnd.end);
                    bytes.pushUInt8(0, ByteBuffer.BeginEnd.end);
                    bytes.pushUInt8((byte)this.meterWrapper.destination_wPort, ByteBuffer.BeginEnd.end);
                    bytes.pushUInt8((byte)this.meterWrapper.source_wPort, ByteBuffer.BeginEnd.end);
                }
                bytes.pushUInt8(this.status, ByteBuffer.BeginEnd.end);
                // The base length is the header body counted so far plus dataLength, and the
                // eight-byte wrapper goes in front. With one byte per enum as the reader expects,
                // a 3-byte name, an inner header and a 20-byte payload give 1+1+1+3+4+1 = 11, so
                // the length is 31 and the inner length is 24.
                bytes.pushBytes(base.toByteList((ushort)(bytes.bytes.Count + dataLength)), ByteBuffer.BeginEnd.Begin);
                return bytes.bytes;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Logs are muted during the staged reads and unmuted in finally; a failure logs its bytes
        /// in the catch block and then rethrows.
        /// </summary>
        internal static async Task<Tuple<Wrapper, string>> readWrapperAsync(LyDc12WrapperBased lyDc12WrapperBased)
        {
            ByteBuffer forstringOutputBuffer = new ByteBuffer();
            lyDc12WrapperBased.muteLogs();
            try
            {
                byte[] readBytes = await lyDc12WrapperBased.receiveByteArrayAsync(8);
                forstringOutputBuffer.pushBytes(readBytes.ToList(), ByteBuffer.BeginEnd.Begin);
                ByteBuffer bytes = new ByteBuffer(readBytes);
                UInt16 transparentVer = (ushort)bytes.popUInt16();
                UInt16 SapOfMeterInDc = bytes.popUInt16();
                UInt16 SapOfHe = bytes.popUInt16();
                UInt16 lenTotal = bytes.popUInt16();
                // Only two versions are accepted; with 0x6832 the eight bytes are the whole header
                // and a plain Wrapper is returned.
                if (!(transparentVer == 0x6832 || transparentVer == TRANSPARENT_VERSION))
                    throw new Exception("Reading wrapper Problem");
                else if (transparentVer == 0x6832)
                {
                    Wrapper wrapper = new Wrapper(transparentVer, SapOfMeterInDc, SapOfHe, lenTotal);
                    return new Tuple<Wrapper, string>(wrapper, forstringOutputBuffer.ToString());
                }
                else
                {
                    //Read after the read of Destination and source reading
                    byte[] after8Bytes = await lyDc12WrapperBased.receiveByteArrayAsync(19);
                    forstringOutputBuffer.pushBytes(after8Bytes.ToList(), ByteBuffer.BeginEnd.end);
                    bytes.pushBytes(after8Bytes.ToList(),ByteBuffer.BeginEnd.end);
                   byte plcOrRs485=bytes.popUInt8();
                    byte dcOrMeter = bytes.popUInt8();
                    byte lenOfLogicalMeterName = bytes.popUInt8();
                    List<byte> logicalMeterNamebytes = bytes.popBytes(lenOfLogicalMeterName);
                    // this was to set status or read frame size
                    byte tempRead = (await lyDc12WrapperBased.receiveByteArrayAsync(1))[0];
                    bytes.pushUInt8(tempRead, ByteBuffer.BeginEnd.end);
                    forstringOutputBuffer.pushUInt8(tempRead, ByteBuffer.BeginEnd.end);
                    byte statusOrLengthOfFrame = bytes.popUInt8();
                    // A value of 0 or 1 is taken as a status, so this path returns no inner header
                    // and a data length of 0; a frame length of 0 or 1 is read the same way.
                    if (statusOrLengthOfFrame == 0 || statusOrLengthOfFrame == 1)
                    {
                        LyDc12DirectToMeterWrapper LyDc12DirectToMeterWrapper = new LyDc12DirectToMeterWrapper(SapOfMeterInDc, SapOfHe, 
                            (PlcOrRs485)plcOrRs485 , (DcOrMeter)dcOrMeter , Contracts.Utility.ConvertToAsciiString(logicalMeterNamebytes.ToArray())
                            , 0 ,null);
                        LyDc12DirectToMeterWrapper.status = statusOrLengthOfFrame;
                        return new Tuple<Wrapper, string>(LyDc12DirectToMeterWrapper, forstringOutputBuffer.ToString());
                    }
                    // Any other value is a frame length, so four more bytes follow: control,
                    // destination SAP, source SAP and LC.
                    List<byte> meterWrapperBytes = await lyDc12WrapperBased.receiveByteListAsync(LyDc12DirectToMeterWrapper.LEN_METER_WRAPPER);
                    bytes.pushBytes(meterWrapperBytes, ByteBuffer.BeginEnd.end);
                    forstringOutputBuffer.pushBytes(meterWrapperBytes, ByteBuffer.BeginEnd.end);
                    byte lenthOfFrame = statusOrLengthOfFrame;
                    // Frame length minus the inner header gives the payload size: a frame length
                    // of 24 leaves 20 data bytes, matching what toByteList writes for dataLength
                    // 20.
                    byte lenOfData = (byte)(statusOrLengthOfFrame - LyDc12DirectToMeterWrapper.LEN_METER_WRAPPER);
                    byte controlbyte = bytes.popUInt8();
                    byte destinationSap=bytes.popUInt8();
                    byte sourceSap = bytes.popUInt8();
                    byte LC = bytes.popUInt8();
                    // The inner Wrapper takes its ports from the two SAP bytes and its length from
                    // the whole frame length.
                    LyDc12DirectToMeterWrapper _lyDc12DirectToMeterWrapper = new LyDc12DirectToMeterWrapper(SapOfMeterInDc , SapOfHe , 
                        (PlcOrRs485)plcOrRs485,(DcOrMeter)dcOrMeter , Contracts.Utility.ConvertToAsciiString(logicalMeterNamebytes.ToArray()) ,
                        (ushort)lenOfData , new Wrapper(0 , sourceSap , destinationSap , lenthOfFrame));
                    return new Tuple<Wrapper, string>(_lyDc12DirectToMeterWrapper, forstringOutputBuffer.ToString());
                }
            }
            catch (Exception ex)
            {
               // The bytes collected so far are joined with whatever the connection reports as
               // received at the error, and logged with the message only when that text is
               // non-empty.
               string receivedLast= lyDc12WrapperBased.errorReceivedBytesString();
                string receivedFirst = forstringOutputBuffer.ToString();
                string received = new StringBuilder(receivedFirst).Append(receivedLast).ToString();
                if (!string.IsNullOrEmpty(received))
                {
                    lyDc12WrapperBased.unMuteLogs();
                    lyDc12WrapperBased.logReceiving(received , ex.Message);
                }
                throw ex;
            }
            finally
            {
                lyDc12WrapperBased.unMuteLogs();
            }
        }
       
   }
}
