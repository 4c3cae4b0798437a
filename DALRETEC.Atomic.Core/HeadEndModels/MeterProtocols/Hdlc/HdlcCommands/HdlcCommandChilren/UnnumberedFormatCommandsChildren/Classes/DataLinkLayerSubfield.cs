using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcLibs;

using System;
using System.Collections.Generic;

using System.Linq;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcCommands.HdlcCommandChilren.UnnumberedFormatCommandsChildren.Classes
{
    public class DataLinkLayerSubfield
    {
        public byte groupIdentifier { get; set; }
        private byte groupLength;
        private List<ParameterField> parameters;
        public DataLinkLayerSubfield(byte groupIdentifier)
        {
            this.groupIdentifier = groupIdentifier;
            parameters = new List<ParameterField>();
            groupLength = 0;
        }

        /// <summary>
        /// A parameter whose identifier is already present has its value replaced, so the
        /// constructor and later setters never create duplicates.
        /// </summary>
        public void addParameter(ParameterField param)
        {
            //Avoid duplicate parameters
            ParameterField temp = parameters.FirstOrDefault(p => p.identifier == param.identifier);
            if (temp != null)
                temp.Value = param.Value;
            else
                parameters.Add(param);
        }


        /// <summary>
        /// repeating of elements
        /// </summary>
        /// <returns></returns>
        public List<byte> toByteList()
        {

            ByteBuffer buffer = new ByteBuffer();
            buffer.pushUInt8(groupIdentifier, ByteBuffer.BeginEnd.Begin);
            // The length byte is stored as 0 and is never updated from the parameters that are
            // added.
            buffer.pushUInt8(Convert.ToByte(groupLength), ByteBuffer.BeginEnd.Begin);

            // Each push goes to the front, so the byte order comes out reversed, with later
            // parameters first.
            foreach (ParameterField p in parameters)
            {
                buffer.pushBytes(p.toByteList(), ByteBuffer.BeginEnd.Begin);
            }
            return buffer.bytes;
        }
    }
}
