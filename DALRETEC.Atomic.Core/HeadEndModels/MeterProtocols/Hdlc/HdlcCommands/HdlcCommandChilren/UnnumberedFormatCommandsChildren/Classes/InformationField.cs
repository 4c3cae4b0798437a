using DALRETEC.Atomic.Common;

using System;
using System.Collections.Generic;


namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcCommands.HdlcCommandChilren.UnnumberedFormatCommandsChildren.Classes
{
    /// <summary>
    /// Format Identifier/Type field, length field are conluded here.
    /// </summary>
    public class InformationField
    {
        /// <summary>
        /// 
        /// Type of Pdu
        /// 
        /// </summary>
         public byte formatIdentifier { get; set; }
        //UserData subfield must follow the corresponding DataLinkLayerSubfield
        public List<DataLinkLayerSubfield> dataLinkLayerSubfields { get; set; }
        public UserDataSubfield userDataSubfield { get; set; }
        public InformationField(byte formatIdentifier)
        {
            dataLinkLayerSubfields = new List<DataLinkLayerSubfield>();
            this.formatIdentifier = formatIdentifier;
        }
        /// <summary>
        /// The format identifier comes first, then the subfields in order. The user data
        /// subfield is added only when it is not null.
        /// </summary>
        public List<byte> toByteList()
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.pushUInt8(formatIdentifier, ByteBuffer.BeginEnd.end);
            foreach (var dataLinkLayerSubfield in dataLinkLayerSubfields)
            {
                buffer.pushBytes(dataLinkLayerSubfield.toByteList(), ByteBuffer.BeginEnd.end);
            }
            if (userDataSubfield != null)
                buffer.pushBytes(userDataSubfield.toByteList(), ByteBuffer.BeginEnd.end);
            return buffer.bytes;
        }



    }
}
