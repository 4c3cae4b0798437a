/*
 * Represents one identifier-length-value parameter. The Value setter keeps the length byte in step
 * with the list, and toByteList writes the identifier, then the length, then the value bytes.
 * fromObject fills Value from ByteBuffer.pushObject, so the length follows whatever encoding that
 * produces.
 */
using DALRETEC.Atomic.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcCommands.HdlcCommandChilren.UnnumberedFormatCommandsChildren.Classes
{
    public class ParameterField
    {
        public byte identifier { get; set; }


        //Length 1 byte
        private byte length;

        //Value variable length
        private List<byte> _Value;
        public List<byte> Value
        {
            get { return _Value; }
            set
            {
                // Convert.ToByte throws OverflowException for more than 255 entries, and a null
                // list throws at Count. Either way neither field is updated, so length and value
                // never disagree.
                length = Convert.ToByte(value.Count);
                _Value = value;
            }
        }

        public ParameterField(byte identifier, List<byte> value)
        {
            this.identifier = identifier;
            this.Value = value;
        }
        /// <summary>
        /// Empty value, so the length starts at 0.
        /// </summary>
        public ParameterField(byte identifier)
        {
            this.identifier = identifier;
            this.Value = new List<byte>();
        }



        /// <summary>
        /// Example: identifier 0x05 with Value {0x00, 0x80} gives the bytes 05 02 00 80.
        /// </summary>
        public List<byte> toByteList()
        {
            ByteBuffer buff = new ByteBuffer();
            buff.pushUInt8(identifier, ByteBuffer.BeginEnd.end);
            buff.pushUInt8(length, ByteBuffer.BeginEnd.end);
            buff.pushBytes(Value, ByteBuffer.BeginEnd.end);
            return buff.bytes;
        }



        private static byte GetSize(object value)
        {
            if (value is byte)
            {
                return 1;
            }
            else if (value is ushort)
            {
                return 2;
            }
            else if (value is uint)
            {
                return 4;
            }
            else if (value is ulong)
            {
                return 8;
            }
            else
                throw new ArgumentException("Invalid object type.");
        }

        /// <summary>
        /// The length is set through the Value setter from the pushed bytes; any encoding exception
        /// is rethrown unchanged.
        /// </summary>
        public static ParameterField fromObject(byte identifier, object o)
        {
            try
            {
                ParameterField pf = new ParameterField(identifier);
                ByteBuffer buff = new ByteBuffer();
                buff.pushObject(o, ByteBuffer.BeginEnd.end);
                pf.Value = buff.bytes;
                return pf;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
