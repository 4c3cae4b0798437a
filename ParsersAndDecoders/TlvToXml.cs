/*
 * Renders a TLV tree as XML text into an in-memory StringWriter. MakeDataXml writes one element
 * per TLV and recurses into arrays (Array with a Len attribute) and structures (Struct with a Sub
 * attribute). Leaves become Simple elements with a Type attribute and a Val child; these are the
 * names XmlParserToTlv reads. Output accumulates across calls until ResetWriter replaces the
 * writer, and genreate returns the text written so far.
 */
using System;
using System.Xml;
using Contracts;
using ParsersAndDecoders;
using System.IO;
using DALRETEC.Atomic.Common;

namespace ParsersAndDecoders
{
    public class TlvToXml
    {
        private StringWriter _sw;
        private XmlTextWriter _writer;
        /// <summary>
        /// The writer created here has indentation off; only ResetWriter turns it on.
        /// </summary>
        public TlvToXml()
        {
            _sw = new StringWriter();
            _writer = new XmlTextWriter(_sw);
        }

        public void MakeDataXml(TLV tlv)
        {
            if (tlv == null)
            {
                _writer.WriteStartElement("Null");
                _writer.WriteEndElement();
            }
            else
            {
                if (tlv.Type == Data_Formats.Data.array)
                {
                    // An array's val must be a TLV[], and every item in it is written. The Len
                    // attribute shows tlv.len as stored.
                    var arrTlv = (TLV[])tlv.val;
                    _writer.WriteStartElement("Array");
                    _writer.WriteAttributeString("Len", tlv.len.ToString());

                    foreach (var tlvVal in arrTlv)
                    {
                        MakeDataXml(tlvVal);
                    }
                    _writer.WriteEndElement();
                }
                else if (tlv.Type == Data_Formats.Data.structure)
                {
                    _writer.WriteStartElement("Struct");
                    _writer.WriteAttributeString("Sub", tlv.len.ToString());
                    // A structure's val must be a TlvStruct. The number of children written comes
                    // from that object's own len, not from the tlv.len shown in the Sub attribute.
                    var structTlv = (TlvStruct)tlv.val;
                    UInt32 len = 0;
                    for (len = 0; len < structTlv.len; len++)
                    {
                        MakeDataXml(structTlv.tlvs[len]);
                    }
                    _writer.WriteEndElement();
                }
                else
                {
                    // Only a non-null val gets Val text from val.ToString(); a null val writes the
                    // literal text Null instead.
                    if (tlv.val != null)
                    {
                        _writer.WriteStartElement("Simple");
                        _writer.WriteAttributeString("Type", tlv.Type.ToString());
                        _writer.WriteStartElement("Val");
                        // When present, ShortValue is written twice inside Simple: as an attribute
                        // of Val and as a separate ShortValue element after it.
                        if (tlv.shortValue != string.Empty)
                        {
                            _writer.WriteAttributeString("ShortValue", tlv.shortValue.ToString());
                        }
                        if (tlv.registerObisCode != string.Empty)
                        {
                            _writer.WriteAttributeString("ObisCode", tlv.registerObisCode.ToString());
                        }
                        _writer.WriteValue(tlv.val.ToString());
                        _writer.WriteEndElement();

                        if (tlv.shortValue != string.Empty)
                        {
                            _writer.WriteStartElement("ShortValue");
                            _writer.WriteValue(tlv.shortValue.ToString());
                            _writer.WriteEndElement();
                        }
                        _writer.WriteEndElement();
                    }
                    else
                    {
                        _writer.WriteStartElement("Simple");
                        _writer.WriteAttributeString("Type", tlv.Type.ToString());
                        _writer.WriteElementString("Val", "Null");
                        _writer.WriteEndElement();
                    }
                }
            }
        }

        /// <summary>
        /// Returns everything written to the StringWriter since construction or the last
        /// ResetWriter, without clearing it.
        /// </summary>
        public String genreate()
        {
            return _sw.ToString();
        }
        /// <summary>
        /// Replaces both the StringWriter and its XmlTextWriter, which drops earlier output, and
        /// turns on indented formatting.
        /// </summary>
        public void ResetWriter()
        {
            _sw = new StringWriter();
            _writer = new XmlTextWriter(_sw);

            _writer.Formatting= Formatting.Indented;
        }
    }
}
