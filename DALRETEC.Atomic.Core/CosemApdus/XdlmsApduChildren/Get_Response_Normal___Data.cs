/*
 * Normal get response that carries returned data and serializes it from its TLV.
 */
using System.Collections.Generic;
using Contracts;
using static Contracts.Data_Formats;
using static Contracts.Enums;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public class Get_Response_Normal___Data : Get_Response_Normal
    {
        public Data data;
        public TLV tlv;
        public override TAG tag
        {
            get
            {
                return TAG.Get_Response_Normal___Data;
            }
        }

        /// <summary>
        /// Writes the tag, the GET_RESPONSE_NORMAL status, the invoke id and the result byte, then
        /// the TLV encoded as A-XDR data. Only tlv is read here, not data, so tlv must be set
        /// before calling this.
        /// </summary>
        public override List<byte> toByteList()
        {
            List<byte> list = new List<byte>();
            list.Add((byte)apduTAG);
            list.Add((byte)GetResponse.GET_RESPONSE_NORMAL);
            list.AddRange(invokeID_and_priority.toByteList());
            list.Add((byte)result);
            list.AddRange(ParsersAndDecoders.TlvAxdr.TLV_toDATA(tlv));
            return list;
        }
    }
}
