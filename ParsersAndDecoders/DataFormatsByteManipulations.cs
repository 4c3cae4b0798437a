/*
 * Serializes typed values into A-XDR bytes: a one-byte type tag, then the value, with multi-byte
 * numbers written big-endian and strings or containers preceded by a length. SimpleDataTypesToDATA
 * is a static encoder for a single value and returns a new list on each call. DataTypesToDATA
 * walks a TLV tree recursively and appends every element to the instance field dataTypesBytes, so
 * one instance keeps accumulating output across calls; TlvAxdr creates a fresh instance for each
 * encoding. ReadingTypeSwitch chooses how an octet-string value becomes bytes, based on the TLV's
 * reading type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Contracts;
using static Contracts.Data_Formats;
using DALRETEC.Atomic.Common;

namespace ParsersAndDecoders
{
    public partial class DataFormatsByteManipulations
    {
       
        /// <summary>
        /// The list starts with the tag cast from type; the date and time cases instead restart the
        /// list with the octet_string tag. val is unboxed with direct casts, so it must already
        /// hold the exact CLR type, for example an Int32 for double_long. A boxed value of another
        /// type, or a string, raises InvalidCastException. For the string types, val is hex text
        /// and len is its character count.
        /// </summary>
        public static List<byte> SimpleDataTypesToDATA(SimpleDataTypes type, Object val, byte len)
        {
            List<byte> result = new List<byte>();
            result.Add((byte)type);
            try
            { 
            switch (type)
            {

               
                //4 bytes
                case SimpleDataTypes.double_long:
                    // The BitConverter bytes are added from index 3 down to 0, which turns the
                    // little-endian layout into big-endian. For example, 258 is written as 00 00
                    // 01 02.
                    byte[] INT32 = BitConverter.GetBytes((Int32)val);
                    result.Add(INT32[3]);
                    result.Add(INT32[2]);
                    result.Add(INT32[1]);
                    result.Add(INT32[0]);
                    break; //4
                case SimpleDataTypes.double_long_unsigned:
                    byte[] UINT32 = BitConverter.GetBytes((UInt32)val);
                    result.Add(UINT32[3]);
                    result.Add(UINT32[2]);
                    result.Add(UINT32[1]);
                    result.Add(UINT32[0]);
                    break; //6
                case SimpleDataTypes.octet_string:

                    var value = Utility.FillBytesByHexString(((String)val));

                    // len counts hex characters, and two characters make one byte. For example,
                    // "0A0B0C" with len 6 yields 3 bytes; 3 == 6 / 2 passes, so the output is a
                    // length byte 0x03 followed by 0A 0B 0C. Any other count throws.
                    if (value.Count == (len / 2))
                    {
                        result.Add((byte)value.Count); //dataLen

                        result.AddRange(value);
                    }
                    else
                        throw new Exception("string length Problem");
                    break;//9
                case SimpleDataTypes.visible_string:
                    var value_visibleString = Utility.FillBytesByHexString(((String)val));

                    if (value_visibleString.Count == (len / 2))
                    {
                        result.Add((byte)value_visibleString.Count); //dataLen

                        result.AddRange(value_visibleString);
                    }
                    else
                        throw new Exception("string length Problem");
                    break;//A


                case SimpleDataTypes.utf8_string:
                    var value_Str = Utility.FillBytesByHexString(((String)val));

                    if (value_Str.Count == (len / 2))
                    {
                        result.Add((byte)value_Str.Count); //dataLen

                        result.AddRange(value_Str);
                    }
                    else
                        throw new Exception("string length Problem");
                    break; //C

                case SimpleDataTypes.integer:
                    // The sbyte is reinterpreted as its two's-complement byte, so -1 is written as
                    // 0xFF.
                    result.Add(unchecked((byte)(SByte)val));
                    break;//F

                case SimpleDataTypes.LONG:
                    byte[] INT16 = BitConverter.GetBytes((Int16)val);
                    result.Add(INT16[1]);
                    result.Add(INT16[0]);
                    break;//10

                case SimpleDataTypes.unsigned:
                    result.Add((byte)val);
                    break;//11

                case SimpleDataTypes.long_unsigned:
                    byte[] UINT16 = BitConverter.GetBytes((UInt16)val);
                    result.Add(UINT16[1]);
                    result.Add(UINT16[0]);
                    break;//12
                //8 bytes
                case SimpleDataTypes.long64:
                    byte[] INT64 = BitConverter.GetBytes((Int64)val);
                    result.Add(INT64[7]);
                    result.Add(INT64[6]);
                    result.Add(INT64[5]);
                    result.Add(INT64[4]);
                    result.Add(INT64[3]);
                    result.Add(INT64[2]);
                    result.Add(INT64[1]);
                    result.Add(INT64[0]);
                    break; //14
                case SimpleDataTypes.long64_unsigned:
                    byte[] UINT64 = BitConverter.GetBytes((UInt64)val);
                    result.Add(UINT64[7]);
                    result.Add(UINT64[6]);
                    result.Add(UINT64[5]);
                    result.Add(UINT64[4]);
                    result.Add(UINT64[3]);
                    result.Add(UINT64[2]);
                    result.Add(UINT64[1]);
                    result.Add(UINT64[0]);
                    break; //15
                // ENUM, float32 and float64 add nothing after the tag in this method.
                case SimpleDataTypes.ENUM:
                    break; //16
                case SimpleDataTypes.float32:
                    break; //17
                case SimpleDataTypes.float64:
                    break; //18
                case SimpleDataTypes.GreGorianDate_time:
                    // These date and time cases discard the tag already added and mark the result
                    // as octet_string. The payload is whatever toDATA returns for the parsed
                    // value; this method adds no length in front of it.
                    result = new List<byte>(); result.Add((byte)SimpleDataTypes.octet_string);
                    result.AddRange(HE_DatetimeWildCarded.Parse(((String)val),HE_DatetimeWildCarded.GregorianJalali.Gregorian).toDATA());
                    break;//19

                case SimpleDataTypes.PersianDate_time:
                    result = new List<byte>(); result.Add((byte)SimpleDataTypes.octet_string);
                    result.AddRange(HE_DatetimeWildCarded.Parse(((String)val),HE_DatetimeWildCarded.GregorianJalali.Jalali ).toDATA());

                    break;//23
                case SimpleDataTypes.date:
                    result = new List<byte>(); result.Add((byte)SimpleDataTypes.octet_string);
                    result.AddRange(HE_Date.ParseWildCarded(((String)val)).toDATA());
                    break;//1A
                case SimpleDataTypes.time:
                    result = new List<byte>(); result.Add((byte)SimpleDataTypes.octet_string);
                    result.AddRange(HE_Time.ParseWildCarded(((String)val)).toDATA());
                    break;//1B


            }//end of switch

            }
            catch (Exception ex)
            {
                throw (ex);
            }


            return result;
        }

        /// <summary>
        /// Output buffer shared by all the recursive DataTypesToDATA calls. It is never cleared, so
        /// a reused instance keeps appending to its earlier output.
        /// </summary>
        private List<byte> dataTypesBytes;

        public DataFormatsByteManipulations()
        {
            dataTypesBytes = new List<byte>();
        }
        /// <summary>
        /// Appends the encoding of tlv to dataTypesBytes, including, for arrays and structures,
        /// every child in order. Values pass through Convert, so numeric strings such as "12",
        /// which XmlParserToTlv produces for most numeric types, are accepted as well as numbers.
        /// Any type value not named in the switch throws ArgumentOutOfRangeException.
        /// </summary>
        public List<byte> DataTypesToDATA(TLV tlv)
        {
            // Type codes 254 and 253 are not written as such. The TLV is replaced by an
            // octet_string whose value is CalendarTypes.NowGreGorian or CalendarTypes.NowJalali
            // and whose reading type is GregorianDateTime or PersianDateTime, so ReadingTypeSwitch
            // encodes it as a date-time. XmlParserToTlv lets these codes through when Type is
            // given as a number.
            if ((int)tlv.Type == 254)
            {
                tlv = new TLV(Contracts.Data_Formats.Data.octet_string, (uint)DateTime.Now.ToString().Length, CalendarTypes.NowGreGorian, TLV.ReadingType_HE_MDM.GregorianDateTime);
            }
            else if ((int)tlv.Type == 253)
            {
                tlv = new TLV(Contracts.Data_Formats.Data.octet_string, (uint)DateTime.Now.ToString().Length, CalendarTypes.NowJalali, TLV.ReadingType_HE_MDM.PersianDateTime);
            }

            // The tag is written first, so every element contributes at least one byte, even in
            // the cases below that add nothing more.
            dataTypesBytes.Add((byte)tlv.Type);
            try
            {
                switch (tlv.Type)
                {
                    case Data.null_data:
                        break;
                    case Data.array:
                        // The prefix carries tlv.len, which is the element count rather than a
                        // byte size. For example, an array of three elements gets the prefix 0x03
                        // before its children's bytes.
                        dataTypesBytes.AddRange(Axdr.MakeVariableLength(tlv.len));
                        foreach (TLV element in (TLV[])tlv.val)
                        {
                            // The return value is ignored because each call appends to
                            // dataTypesBytes itself, which places each child's bytes right after
                            // the previous child's.
                            DataTypesToDATA(element);
                        }
                        break;
                    case Data.structure:
                        dataTypesBytes.AddRange(Axdr.MakeVariableLength(tlv.len));
                        foreach (TLV element in (TLV[])tlv.val)
                        {
                            DataTypesToDATA(element);
                        }
                        break;
                    case Data.boolean:
                        // A string value must be numeric text in the range 0..255, such as "1";
                        // Convert.ToByte rejects "true".
                        dataTypesBytes.Add(Convert.ToByte(tlv.val));
                        break;
                    case Data.bit_string:
                        // The prefix counts bit characters, not bytes. For example, "10110" gives
                        // a prefix of 5, followed by the bytes that FillBytesByBitString builds.
                        var value = Utility.FillBytesByBitString(((String)tlv.val));
                        var bitLen = (uint)((String)tlv.val).Length;

                        dataTypesBytes.AddRange(Axdr.MakeVariableLength(bitLen));
                        dataTypesBytes.AddRange(value);
                        break;
                    case Data.double_long:
                        byte[] INT32 = BitConverter.GetBytes(Convert.ToInt32(tlv.val));
                        dataTypesBytes.Add(INT32[3]);
                        dataTypesBytes.Add(INT32[2]);
                        dataTypesBytes.Add(INT32[1]);
                        dataTypesBytes.Add(INT32[0]);
                        break; //4
                    case Data.double_long_unsigned:
                        byte[] UINT32 = BitConverter.GetBytes(Convert.ToUInt32(tlv.val));
                        dataTypesBytes.Add(UINT32[3]);
                        dataTypesBytes.Add(UINT32[2]);
                        dataTypesBytes.Add(UINT32[1]);
                        dataTypesBytes.Add(UINT32[0]);
                        break; //6
                    case Data.octet_string:
                        dataTypesBytes.AddRange(ReadingTypeSwitch(tlv));
                        break;//9
                    case Data.visible_string:
                        var val_VisibleString = Utility.FillBytesByHexString(((String)tlv.val));

                        // The same hex rule as in SimpleDataTypesToDATA applies: tlv.len is the
                        // hex character count and must be twice the decoded byte count. Here the
                        // length is a single byte, not a variable-length prefix.
                        if (val_VisibleString.Count == (tlv.len /2))
                        {
                            dataTypesBytes.Add((byte)val_VisibleString.Count); //dataLen

                            dataTypesBytes.AddRange(val_VisibleString);
                        }
                        else
                            throw new Exception("string length Problem");
                        break;//A
                    case Data.utf8_string:
                        var valStr = Utility.FillBytesByHexString(((String)tlv.val));

                        if (valStr.Count == (tlv.len / 2))
                        {
                            dataTypesBytes.Add((byte)valStr.Count); //dataLen

                            dataTypesBytes.AddRange(valStr);
                        }
                        else
                            throw new Exception("string length Problem");
                        break; //C
                    case Data.bcd:
                        break; //D
                    case Data.integer:
                        // The cast reinterprets the sbyte bits in the default unchecked context,
                        // so -2 becomes 0xFE.
                        dataTypesBytes.Add((byte)Convert.ToSByte(tlv.val));
                        break;//F
                    case Data.LONG:
                        byte[] INT16 = BitConverter.GetBytes(Convert.ToInt16(tlv.val));
                        dataTypesBytes.Add(INT16[1]);
                        dataTypesBytes.Add(INT16[0]);
                        break;//10
                    case Data.unsigned: //unsigned_int_8 in IDIS
                        dataTypesBytes.Add(Convert.ToByte(tlv.val));
                        break;//11
                    case Data.long_unsigned: //unsigned_int_16 in idis
                        byte[] UINT16 = BitConverter.GetBytes(Convert.ToUInt16(tlv.val));
                        dataTypesBytes.Add(UINT16[1]);
                        dataTypesBytes.Add(UINT16[0]);
                        break;//12
                    case Data.compact_array:
                        break;//13

                    //8 bytes
                    case Data.long64:
                        byte[] INT64 = BitConverter.GetBytes(Convert.ToInt64(tlv.val));
                        dataTypesBytes.Add(INT64[7]);
                        dataTypesBytes.Add(INT64[6]);
                        dataTypesBytes.Add(INT64[5]);
                        dataTypesBytes.Add(INT64[4]);
                        dataTypesBytes.Add(INT64[3]);
                        dataTypesBytes.Add(INT64[2]);
                        dataTypesBytes.Add(INT64[1]);
                        dataTypesBytes.Add(INT64[0]);
                        break; //14
                    case Data.long64_unsigned:
                        byte[] UINT64 = BitConverter.GetBytes(Convert.ToUInt64(tlv.val));
                        dataTypesBytes.Add(UINT64[7]);
                        dataTypesBytes.Add(UINT64[6]);
                        dataTypesBytes.Add(UINT64[5]);
                        dataTypesBytes.Add(UINT64[4]);
                        dataTypesBytes.Add(UINT64[3]);
                        dataTypesBytes.Add(UINT64[2]);
                        dataTypesBytes.Add(UINT64[1]);
                        dataTypesBytes.Add(UINT64[0]);
                        break; //15
                    case Data.ENUM:
                        dataTypesBytes.Add(Convert.ToByte(tlv.val));
                        break; //16
                    case Data.float32:
                        break; //17
                    case Data.float64:
                        break; //18
                    case Data.date_time:
                        break;//19

                    case Data.dont_care:
                        break;

                    case Data.PersianDate_time:
                        break;//23
                    case Data.date:
                        dataTypesBytes.AddRange(HE_Date.ParseWildCarded(((String)tlv.val)).toDATA());
                        break;//1A

                    case Data.time:
                        dataTypesBytes.AddRange(HE_Time.ParseWildCarded(((String)tlv.val)).toDATA());
                        break;//1B


                    //non dlms ds
                    case Data.NON_DLMS_SEND:
                        break;
                    case Data.NON_DLMS_RECEIVE:
                        break;
                    case Data.FORMAT_SEND:
                        break;
                    case Data.FORMAT_RECEIVE:
                        break;
                    case Data.ERROR:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                // Runs only after the value bytes have been written, so anything AddShortValue
                // adds comes after them. A null or empty shortValue skips this step.
                if (tlv.shortValue != null && tlv.shortValue != string.Empty)
                {
                    AddShortValue(tlv);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // The shared list itself is returned, so a caller holding it also sees later appends
            // made through the same instance.
            return dataTypesBytes;

        }

        /// <summary>
        /// Encodes an octet-string value according to tlv.readingType and returns only the bytes
        /// that follow the tag. Ascii text gets a variable-length prefix. Time, date and the two
        /// date-time forms contribute whatever toDATA returns for the parsed value. DontCare yields
        /// no bytes, so only the tag is emitted. Any other reading type treats val as hex text.
        /// </summary>
        private IEnumerable<byte> ReadingTypeSwitch(TLV tlv)
        {
            List<byte> bytes = new List<byte>();
            switch (tlv.readingType)
            {
                case TLV.ReadingType_HE_MDM.Ascii:
                    var valStr = Utility.FillBytesbyAsciiString(((String) tlv.val));
                    bytes.AddRange(Axdr.MakeVariableLength((uint) valStr.Count));
                    bytes.AddRange(valStr);
                    break;
                case TLV.ReadingType_HE_MDM.Time:
                    var N_Time = HE_Time.ParseWildCarded(tlv.val.ToString());
                    bytes.AddRange(N_Time.toDATA());
                    break;
                case TLV.ReadingType_HE_MDM.Date:
                    var Date = HE_Date.ParseWildCarded(tlv.val.ToString());
                    bytes.AddRange(Date.toDATA());
                    break;
                case TLV.ReadingType_HE_MDM.GregorianDateTime:
                    var DateTime = HE_DatetimeWildCarded.Parse(tlv.val.ToString(), HE_DatetimeWildCarded.GregorianJalali.Gregorian);
                    bytes.AddRange(DateTime.toDATA());
                    break;
                case TLV.ReadingType_HE_MDM.PersianDateTime:
                    var NDateTime = HE_DatetimeWildCarded.Parse(tlv.val.ToString(), HE_DatetimeWildCarded.GregorianJalali.Jalali);
                    bytes.AddRange(NDateTime.toDATA());
                    break;
                case TLV.ReadingType_HE_MDM.DontCare:
                    break;
                default:
                    var val = Utility.FillBytesByHexString(((String) tlv.val));

                    // tlv.len must be the hex character count. For example, a 40-character string
                    // gives 20 bytes and the prefix 0x14; above 127 bytes MakeVariableLength
                    // switches to the long form, so 200 bytes gives 0x81 0xC8.
                    if (val.Count == (tlv.len / 2))
                    {
                        bytes.AddRange(Axdr.MakeVariableLength((uint) val.Count)); //dataLen

                        bytes.AddRange(val);
                    }
                    else
                        throw new Exception("string length Problem");
                    break;
            }

            return bytes;
        }
    }
}
