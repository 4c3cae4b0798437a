/*
 * RegisterValue becomes a visible_string TLV carrying formattedValue. Its registerObisCode is
 * produced by CosemModel.ObisToLogical and uppercased. For selected code and attribute pairs the
 * text is also copied to shortValue, and the values "true" and "false" set val. RegisterValues
 * wraps a list of these in an array holding one structure.
 */
using Contracts;
using DALRETEC.Atomic.Common;
using Newtonsoft.Json;
using System.Linq;

namespace Mqtt.Models.Components
{
    public class RegisterValue : BaseData
    {
        public string formattedRegisterObisCode
        { get; set; }
        public string formattedValue
        { get; set; }

        public int attributeId
        { get; set; }

        public override TLV toTlv()
        {

            var tlvObject = new TLV(Contracts.Data_Formats.Data.visible_string, (uint)formattedValue.Length , formattedValue);
            // Uppercasing lets the comparisons below match the uppercase hex constants.
            tlvObject.registerObisCode = CosemModel.ObisToLogical(formattedRegisterObisCode).ToUpper();
            // && binds tighter than ||, so each line is one code-and-attribute pair. Any other
            // attribute of the same code is skipped.
            if (tlvObject.registerObisCode == SolrifenObjects.SOLRIFEN_TIME && attributeId == 2
                || tlvObject.registerObisCode == "0100010600FF" && attributeId == 5
                || tlvObject.registerObisCode == "0100090600FF" && attributeId == 5
                || tlvObject.registerObisCode == "0000000102FF" && attributeId == 2)
            {
                tlvObject.shortValue = formattedValue;
            }
            // The comparison ignores case, so "True" or "true" gives 1 and "FALSE" gives 0. Any
            // other text leaves val untouched here.
            if (formattedValue.ToUpper() == "TRUE")
            {
                tlvObject.val = 1;
            }
            else if (formattedValue.ToUpper() == "FALSE")
            {
                tlvObject.val = 0;
            }

            return tlvObject;
        }
    }

    public class RegisterValues : BaseData
    {
        public RegisterValue [] registerValues
        { get; set; }

        public RegisterValues(RegisterValue [] registerValues)
        {
            this.registerValues = registerValues;
        }

        /// <summary>
        /// The list is wrapped in an array TLV with one child, which is the
        /// Structure-inside-an-array shape noted on toTlv in BaseData.
        /// </summary>
        public override TLV toTlv()
        {
            TLV [] childTLVlist = new TLV [registerValues.Count()];
            for (int i = 0 ; i < registerValues.Count() ; i++)
            {
                childTLVlist [i] = registerValues [i].toTlv();
            }
            TLV childTLV = new TLV(Contracts.Data_Formats.Data.structure, (uint)(childTLVlist.Count()) , new TlvStruct(childTLVlist.Count()) { tlvs = childTLVlist });
            // The array always holds exactly one child, so its length is fixed at 1.
            TLV mainTLV = new TLV(Contracts.Data_Formats.Data.array , 1 , new TLV [] { childTLV } );
            return mainTLV;
        }
    }

}
