/*
 * Decodes A-XDR data read from a BigEndianReader into a tree of TLV nodes. readAxdr takes a type
 * tag; for arrays and structures it reads each element's own tag byte and recurses, so one call
 * consumes a whole nested value. Lengths come from extractArrayLength, while bit strings use
 * extractBitStringLength, which turns a bit count into a byte count. Octet strings become
 * lowercase hex text, and 12-, 4- and 5-byte strings that pass a plausibility check are replaced
 * by date-time, time or date text.
 */
using Contracts;
using static Contracts.Data_Formats;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace DALRETEC.Atomic.Core.Command
{
    public class TLV_Reader
    {
        /// <summary>
        /// This is a field, not a local, so nested readAxdr calls overwrite it. Each case assigns
        /// it only after its children are read, so the value returned is still the outer node.
        /// </summary>
        private TLV tlv;
        private BigEndianReader reader;
        private Data dataType;

        public TLV_Reader(BigEndianReader reader, Data dataType)
        {
            this.reader = reader;
            this.dataType = dataType;
        }

        public TLV readAxdr(Data type)
        {
            // Deeply nested arrays or structures raise InsufficientExecutionStackException here
            // instead of overflowing the stack.
            RuntimeHelpers.EnsureSufficientExecutionStack();
            tlv = null;

            switch (type)
            {
                case Data.null_data:
                    tlv = new TLV(Data.null_data, 0, null);
                    break;
                case Data.array:
                    // Each element carries its own tag byte, which is read here and passed as the
                    // type of the recursive call.
                    uint arrayLen = extractArrayLength();
                    List<TLV> arrayItems = new List<TLV>();
                    for (long i = 0; i < arrayLen; i++)
                    {
                        arrayItems.Add(readAxdr((Data)reader.ReadByte()));
                    }
                    TLV[] arrayTlvs = arrayItems.ToArray();
                    // All elements must share one type tag, so an array mixing long_unsigned and
                    // structure items is rejected. Empty and one-item arrays pass.
                    if (arrayTlvs.Select(t => t.Type).Distinct().Count() > 1)
                    {
                        throw new Exception(Errors.METER_DATA_STRUCTURE_ERROR.errorString);
                    }
                    // For arrays and structures, len holds the element count, not a byte count.
                    tlv = new TLV(Data.array, arrayLen, arrayTlvs);
                    break;
                case Data.structure:
                    uint structLength = extractArrayLength();
                    List<TLV> structItems = new List<TLV>();
                    for (long i = 0; i < structLength; i++)
                    {
                        structItems.Add(readAxdr((Data)reader.ReadByte()));
                    }
                    // Items are copied in order into a TlvStruct sized to the number read, so
                    // field i of the encoding is tlvs[i].
                    TlvStruct structTlvs = new TlvStruct(structItems.Count);
                    for (int i = 0; i < structItems.Count; i++)
                    {
                        structTlvs.tlvs[i] = structItems[i];
                    }
                    tlv = new TLV(Data.structure, structLength, structTlvs);
                    break;
                case Data.boolean:
                    // The raw byte is kept instead of a bool, so any nonzero value survives as
                    // read.
                    tlv = new TLV(Data.boolean, 1, reader.ReadByte());
                    break;
                case Data.bit_string:
                    // The helper returns bytes, not bits. Each byte becomes eight '0'/'1'
                    // characters with the most significant bit first. For 10 bits, 2 bytes are
                    // read and len is 16, so padding bits remain in the string.
                    uint len = extractBitStringLength();
                    StringBuilder bitStr = new StringBuilder();
                    for (int i = 0; i < len; i++)
                    {
                        byte t = reader.ReadByte();
                        string s = Convert.ToString(t, 2).PadLeft(8, '0');
                        bitStr.Append(s);
                    }
                    tlv = new TLV(Data.bit_string, (uint)bitStr.Length, bitStr.ToString());
                    break;
                case Data.double_long:
                    tlv = new TLV(Data.double_long, 4, reader.ReadInt32());
                    break;
                case Data.double_long_unsigned:
                    tlv = new TLV(Data.double_long_unsigned, 4, reader.ReadUInt32());
                    break;
                case Data.octet_string:
                    // The prefix counts bytes, but each byte is written as two lowercase hex
                    // digits, so len is twice the byte count: a 12-byte value gives 24.
                    uint strLen = extractArrayLength();
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < strLen; i++)
                    {
                        byte b = reader.ReadByte();
                        string val = b.ToString("x2");
                        sb.Append(val);
                    }
                    tlv = new TLV(Data.octet_string, (uint)sb.Length, sb.ToString());

                    // 24 hex characters are 12 bytes, tried as a date-time unless every byte is
                    // 0xff. shortValue is set to Unknown first and replaced only when the parsed
                    // value has a short form. If the plausibility check fails, val keeps the hex
                    // text.
                    if (tlv.Type == Data.octet_string && tlv.len == 24)
                    {
                        if (sb.ToString().ToLower() != "ffffffffffffffffffffffff")
                        {
                            tlv.shortValue = "Unknown";
                            HE_DatetimeWildCarded heWC = HE_DatetimeWildCarded.FillByStringBytes(sb.ToString());
                            if (heWC.isItReasonableHardCoded())
                            {
                                tlv.val = heWC.ToString();
                                if (heWC.HasShortValue)
                                    tlv.shortValue = heWC.shortValue();
                            }
                        }
                    }
                    // 8 hex characters are 4 bytes, tried as a time. An all-0xff value, or one
                    // that fails the check, keeps its hex text.
                    if (tlv.Type == Data.octet_string && tlv.len == 8)
                    {
                        if (sb.ToString().ToLower() != "ffffffff")
                        {
                            HE_Time heWC = HE_Time.FillByStringBytes(sb.ToString());
                            if (heWC.isItReasonableHardCoded())
                            {
                                tlv.val = heWC.ToString();
                            }
                        }
                    }
                    // 10 hex characters are 5 bytes, tried as a date under the same rules as the
                    // time case.
                    if (tlv.Type == Data.octet_string && tlv.len == 10)
                    {
                        if (sb.ToString().ToLower() != "ffffffffff")
                        {
                            HE_Date heWC = HE_Date.FillByStringBytes(sb.ToString());
                            if (heWC.isItReasonableHardCoded())
                            {
                                tlv.val = heWC.ToString();
                            }
                        }
                    }
                    break;
                case Data.visible_string:
                    break;
                case Data.utf8_string:
                    break;
                case Data.bcd:
                    uint bcdLen = extractArrayLength();
                    List<byte> bcdBytes = new List<byte>();
                    for (long i = 0; i < bcdLen; i++)
                    {
                        bcdBytes.Add(reader.ReadByte());
                    }
                    byte[] bytes = bcdBytes.ToArray();
                    // len is 16 whatever the byte count; the value text comes from
                    // Utility.byteArrayToBcdResult.
                    tlv = new TLV(Data.bcd, 16, Utility.byteArrayToBcdResult(bytes));
                    break;
                case Data.integer:
                    // A signed single byte, whereas unsigned and ENUM read the same width as
                    // unsigned.
                    tlv = new TLV(Data.integer, 1, reader.ReadSByte());
                    break;
                case Data.LONG:
                    tlv = new TLV(Data.LONG, 2, reader.ReadInt16());
                    break;
                case Data.unsigned:
                    tlv = new TLV(Data.unsigned, 1, reader.ReadByte());
                    break;
                case Data.long_unsigned:
                    tlv = new TLV(Data.long_unsigned, 2, reader.ReadUInt16());
                    break;
                case Data.compact_array:
                    break;
                case Data.long64:
                    tlv = new TLV(Data.long64, 8, reader.ReadInt64());
                    break;
                case Data.long64_unsigned:
                    tlv = new TLV(Data.long64_unsigned, 8, reader.ReadUInt64());
                    break;
                case Data.ENUM:
                    tlv = new TLV(Data.ENUM, 1, reader.ReadByte());
                    break;
                case Data.float32:
                    break;
                case Data.float64:
                    break;
                case Data.date_time:
                    break;
                case Data.date:
                    break;
                case Data.time:
                    break;
                case Data.dont_care:
                    break;
            }

            return tlv;
        }

        /// <summary>
        /// Reads an A-XDR length. A first byte below 0x80 is the length itself. Otherwise its low
        /// seven bits give how many following bytes hold the length, most significant first: 0x82
        /// 0x01 0x2c gives 300. A count outside 1 to 4, or a read that throws, gives 0, so the
        /// caller reads an empty array, structure or string.
        /// </summary>
        private uint extractArrayLength()
        {
            try
            {
                byte b = reader.ReadByte();
                if (Utility.TestBit(b, 7))
                {
                    b = Utility.ClearBit(b, 7);
                    byte[] bytes = new byte[4];
                    switch (b)
                    {
                        case 1:
                            bytes = reader.ReadBytes(1);
                            return bytes[0];
                        case 2:
                            bytes = reader.ReadBytes(2);
                            // Reversing puts the big-endian bytes into the order BitConverter uses
                            // on a little-endian host; the 3-byte case instead builds the value by
                            // shifting.
                            Array.Reverse(bytes);
                            return BitConverter.ToUInt16(bytes, 0);
                        case 3:
                            bytes = reader.ReadBytes(3);
                            return (uint)((bytes[0] << 16) | (bytes[1] << 8) | bytes[2]);
                        case 4:
                            bytes = reader.ReadBytes(4);
                            Array.Reverse(bytes);
                            return BitConverter.ToUInt32(bytes, 0);
                        default:
                            return 0;
                    }
                }
                else
                {
                    return b;
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }
        
        /// <summary>
        /// Uses the same length encoding, but the value is a bit count rounded up to whole bytes:
        /// 10 bits give 2, 16 give 2 and 0 gives 0. A failed read also gives 0.
        /// </summary>
        private uint extractBitStringLength()
        {
            try
            {
                uint bitCount = 0;
                byte b = reader.ReadByte();
                if (Utility.TestBit(b, 7))
                {
                    b = Utility.ClearBit(b, 7);
                    byte[] bytes = new byte[4];
                    switch (b)
                    {
                        case 1:
                            bytes = reader.ReadBytes(1);
                            bitCount = bytes[0];
                            break;
                        case 2:
                            bytes = reader.ReadBytes(2);
                            Array.Reverse(bytes);
                            bitCount = BitConverter.ToUInt16(bytes, 0);
                            break;
                        case 3:
                            bytes = reader.ReadBytes(3);
                            bitCount = (uint)((bytes[0] << 16) | (bytes[1] << 8) | bytes[2]);
                            break;
                        case 4:
                            bytes = reader.ReadBytes(4);
                            Array.Reverse(bytes);
                            bitCount = BitConverter.ToUInt32(bytes, 0);
                            break;
                        default:
                            bitCount = 0;
                            break;
                    }
                }
                else
                {
                    bitCount = b;
                }
                if (bitCount % 8 == 0)
                    return bitCount / 8;
                else
                    return bitCount / 8 + 1;
            }
            catch (Exception)
            {
                return 0;
            }
        }

    }
}
