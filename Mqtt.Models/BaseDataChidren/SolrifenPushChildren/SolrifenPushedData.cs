/*
 * Encodes a pushed meter reading as a three-field structure TLV: the inherited meter serial
 * number, the register code converted to its logical form, and the register values.
 */
namespace Mqtt.Models.BaseDataChidren.SolrifenPushChildren
{
    using Contracts;
    using DALRETEC.Atomic.Common;
    using Mqtt.Models.Components;

    public class SolrifenPushedData : SolrifenPushed
    {
        public RegisterValue[] registerValues { get; set; }
        public override TLV toTlv()
        {
            var meterSerialNoTlv = new TLV(Data_Formats.Data.octet_string, (uint)meterSerialNo.Length, meterSerialNo);
            // The converted register code is both the octet string's content and the source of its
            // length.
            var registerCodeTlv = new TLV(Data_Formats.Data.octet_string, (uint)CosemModel.ObisToLogical(RegisterCode).Length, CosemModel.ObisToLogical(RegisterCode));
            var registerValuesTlv = new RegisterValues(registerValues).toTlv();
            // The count 3 must match both TlvStruct(3) and the three TLVs listed below.
            return new TLV(Data_Formats.Data.structure, 3, new TlvStruct(3)
            {
                tlvs = new TLV[] { meterSerialNoTlv, registerCodeTlv, registerValuesTlv }
            });
        }
    }
}
