/*
 * Builds TLV trees from XML in the shape TlvToXml writes. That shape is Array elements with a Len
 * attribute, Struct elements with a Sub attribute, and Simple elements with a Type attribute, an
 * optional FType attribute and a Val child. FillTLVsByXmlString parses the document and passes its
 * root to FillTlvByParentElement. That method recurses through the children in document order and
 * checks each declared count against the actual number of children. Most simple values stay
 * strings here and are converted later, when DataTypesToDATA encodes the tree.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Contracts;
using static Contracts.Data_Formats;
using DALRETEC.Atomic.Common;

namespace ParsersAndDecoders
{
    public class XmlParserToTlv
    {
        /// <summary>
        /// fills TLV's based on XML string
        /// </summary>
        public static List<TLV> FillTLVsByXmlString(string xmlString)
        {
            try
            {
                // Whitespace-only input returns null rather than an empty list. A null string
                // fails at Trim. That failure, like any other below, is rethrown as a plain
                // Exception whose message is "Input XML string format problem " followed by the
                // original message.
                if (String.IsNullOrEmpty(xmlString.Trim()))
                {
                    return null;
                }
                var tlv = new TLV();
                var doc = XDocument.Parse(xmlString.Trim());
                List<TLV> tlVs = new List<TLV>();
                // An XDocument has a single root element, so the returned list holds one TLV for
                // that root.
                foreach (XElement element in doc.Elements())
                {
                    tlVs.Add(FillTlvByParentElement(element));
                }
                return tlVs;
            }
            catch (Exception ex)
            {
                throw new Exception("Input XML string format problem " + ex.Message);
            }
        }


        /// <summary>
        /// Maps one element to a TLV. The element name is matched case-insensitively, so "array"
        /// and "Array" both work. Attributes and the Val child are found only in the exact
        /// spellings tested, e.g. Len or len but not LEN.
        /// </summary>
        private static TLV FillTlvByParentElement(XElement parent)
        {
            var tlv = new TLV();
            switch (parent.Name.LocalName.ToUpper())
            {
                    case "ARRAY":
                        UInt32 len = 0;
                        if (parent.Attribute("Len") != null)
                        {
                            // The explicit XAttribute conversion parses the text as a number; text
                            // that is not a non-negative integer throws.
                            len = (UInt32)parent.Attribute("Len");
                        }
                        else if (parent.Attribute("len") != null)
                        {
                            len = (UInt32)parent.Attribute("len");
                        }
                        else
                        {
                            throw new Exception("Len Attribute doesn't Exists");
                        }
                        var arrayElements = new List<XElement>(parent.Elements());
                        // The declared count must equal the number of child elements. For example,
                        // Len="2" with three children throws before any child is parsed.
                        if (len != arrayElements.Count)
                        {
                            throw new Exception("Len Attribute doesn't match the number of elements");
                        }
                        var tlvs = new TLV[len];
                        var tlvsIndex = 0;
                        foreach (XElement childElement in arrayElements)
                        {
                            // Each child is converted recursively and stored in document order.
                            tlvs[tlvsIndex++] = FillTlvByParentElement(childElement);
                        }
                        return new TLV(Data.array, len, tlvs);
                    case "STRUCT":
                        UInt32 subs = 0;
                        if (parent.Attribute("Sub") != null)
                        {
                            subs = (UInt32)parent.Attribute("Sub");
                        }
                        else if (parent.Attribute("sub") != null)
                        {
                            subs = (UInt32)parent.Attribute("sub");
                        }
                        else
                        {
                            throw new Exception("Sub Attribute doesn't Exists");
                        }
                        var structElements = new List<XElement>(parent.Elements());
                        if (subs != structElements.Count)
                        {
                            throw new Exception("Sub Attribute doesn't match the number of elements");
                        }
                        var structTlvs = new TLV[subs];
                        var structTlvsIndex = 0;
                        foreach (XElement childElement in structElements)
                        {
                            structTlvs[structTlvsIndex++] = FillTlvByParentElement(childElement);
                        }
                        // Structures are returned with a TLV[] as val, the same shape as arrays.
                        return new TLV(Data.structure, subs, structTlvs);
                    case "SIMPLE":
                        // FType is optional. Without it the reading type stays DontCare, and the
                        // three-argument TLV constructor is used below.
                        TLV.ReadingType_HE_MDM ftype = TLV.ReadingType_HE_MDM.DontCare;
                        if (parent.Attribute("FType") != null)
                        {
                            // A name that is not a member of ReadingType_HE_MDM, after hyphens
                            // become underscores, makes Enum.Parse throw.
                            ftype =
                                (TLV.ReadingType_HE_MDM)
                                    Enum.Parse(typeof(TLV.ReadingType_HE_MDM), ((String)parent.Attribute("FType")).Replace('-', '_'));
                        }
                        else if (parent.Attribute("Ftype") != null)
                        {
                            ftype =
                                (TLV.ReadingType_HE_MDM)
                                    Enum.Parse(typeof(TLV.ReadingType_HE_MDM),
                                        ((String)parent.Attribute("Ftype")).Replace('-', '_'));
                        }
                        else if (parent.Attribute("ftype") != null)
                        {
                            ftype =
                                (TLV.ReadingType_HE_MDM)
                                    Enum.Parse(typeof(TLV.ReadingType_HE_MDM),
                                        ((String)parent.Attribute("ftype")).Replace('-', '_'));
                        }
                        Data type;
                        if (parent.Attribute("Type") != null)
                        {
                            // Hyphens become underscores before the case-sensitive Enum.Parse, so
                            // "long-unsigned" maps to long_unsigned. Enum.Parse also accepts
                            // numeric text, so Type="254" yields (Data)254 even without a named
                            // member.
                            type = (Data)Enum.Parse(typeof(Data), ((String)parent.Attribute("Type")).Replace('-', '_'));
                        }
                        else if (parent.Attribute("type") != null)
                        {
                            type = (Data)Enum.Parse(typeof(Data), ((String)parent.Attribute("type")).Replace('-', '_'));
                        }
                        else
                        {
                            throw new Exception("Type Attribute Doesn't Exists");
                        }
                        // These defaults remain for the types the switch does not set: valLen 0
                        // and a bare object as val.
                        UInt32 valLen = 0;
                        Object val = new object();
                        String valString = String.Empty;
                        // The value comes from the text content of a Val or val child element; a
                        // missing child throws.
                        if (parent.Element("Val") != null)
                        {
                            valString = parent.Element("Val").Value;
                        }
                        else if (parent.Element("val") != null)
                        {
                            valString = parent.Element("val").Value;
                        }
                        else
                        {
                            throw new Exception("Value Attribute Doesn't Exists");
                        }
                        // valLen is a fixed byte size for numbers and the character count for
                        // strings and dates. DataTypesToDATA halves it for hex strings, so "0A0B"
                        // gives valLen 4 and is encoded as two bytes.
                        switch (type)
                        {
                            case Data.null_data:
                                break;
                            case Data.boolean:
                                valLen = 1;
                                val = valString;
                                break;
                            case Data.bit_string:
                                valLen = (UInt32)valString.Length;
                                val = valString;
                                break;
                            case Data.double_long:
                                valLen = 4;
                                // Only double_long and double_long_unsigned are converted here, so
                                // bad numeric text for them fails at this point. The other numeric
                                // types keep the string, which the Convert calls in
                                // DataTypesToDATA convert later.
                                val = Convert.ToInt32(valString);
                                break;
                            case Data.double_long_unsigned:
                                valLen = 4;
                                val = Convert.ToUInt32(valString);
                                break;
                            case Data.octet_string:
                                valLen = (UInt32)valString.Length;
                                val = valString;
                                break;
                            case Data.visible_string:
                                valLen = (UInt32)valString.Length;
                                val = valString;
                                break;
                            case Data.utf8_string:
                                valLen = (UInt32)valString.Length;
                                val = valString;
                                break;
                            case Data.bcd:
                                break;
                            case Data.integer:
                                valLen = 1;
                                val = valString;
                                break;
                            case Data.LONG:
                                valLen = 2;
                                val = valString;
                                break;
                            case Data.unsigned:
                                valLen = 1;
                                val = valString;
                                break;
                            case Data.long_unsigned:
                                valLen = 2;
                                val = valString;
                                break;
                            case Data.compact_array:
                                break;
                            case Data.long64:
                                valLen = 8;
                                val = valString;
                                break;
                            case Data.long64_unsigned:
                                valLen = 8;
                                val = valString;
                                break;
                            case Data.ENUM:
                                valLen = 1;
                                val = valString;
                                break;
                            case Data.float32:
                                break;
                            case Data.float64:
                                break;
                            case Data.date_time: //19
                            case Data.date: //26
                            case Data.time: //27
                                // Date, time and date-time values stay as text, and valLen is
                                // their character count.
                                valLen = (UInt32)valString.Length;
                                val = valString;
                                break;
                            case Data.dont_care:
                                break;
                            default:
                                // Codes 254 and 253 are accepted with no value; DataTypesToDATA
                                // replaces such a TLV with the current date-time when encoding.
                                // Any other code without a case here throws.
                                if ((int)type == 254 || (int)type == 253)
                                    break;
                                throw new ArgumentOutOfRangeException();
                        }

                        // Only a non-default FType is passed to the TLV, through the four-argument
                        // constructor.
                        if (ftype == TLV.ReadingType_HE_MDM.DontCare)
                        {
                            return new TLV(type, valLen, val);
                        }
                        else
                        {
                            return new TLV(type, valLen, val, ftype);
                        }
                   
                    default:
                        
                        // Any other element name throws, including a Val element found where a TLV
                        // is expected; the public method wraps the exception.
                        throw new Exception("value can not be Parsed in the xml format!");
                }
        }
    }
}
