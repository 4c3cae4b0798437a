/*
 * Groups parameter fields under one identifier byte and serialises them as identifier, a length
 * byte, then the parameters. Parameters stay unique by identifier. Adding one whose identifier is
 * already present overwrites the stored value instead of appending, so each parameter keeps the
 * position of its first add. The length byte is recomputed on every serialisation and is never
 * cached between calls.
 */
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
        /// Only the identifier is compared. The existing entry keeps its place, so setting a value
        /// again never reorders the output.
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
            buffer.pushUInt8(groupIdentifier, ByteBuffer.BeginEnd.end);
            // The length byte counts the bytes of all parameters that follow it.
            groupLength = Convert.ToByte(parameters.Sum(p => p.toByteList().Count));
            // The sum above goes through Convert.ToByte, so parameters totalling more than 255
            // bytes throw OverflowException rather than wrapping.
            buffer.pushUInt8(Convert.ToByte(groupLength), ByteBuffer.BeginEnd.end);

            // Identifier, length, then the parameters in the order they were added.
            foreach (ParameterField p in parameters)
            {
                // Each parameter is serialised a second time here, having already been serialised
                // once to compute the length.
                buffer.pushBytes(p.toByteList(), ByteBuffer.BeginEnd.end);
            }
            return buffer.bytes;
        }
    }
}
