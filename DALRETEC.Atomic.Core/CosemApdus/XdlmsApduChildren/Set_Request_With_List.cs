/*
 * Builds a set request that writes several attributes at once, from a list of attribute
 * descriptors with selection and a list of TLV values. toByteList writes the header, then the
 * descriptor list and the value list, each through its own helper.
 */
using Contracts;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using ParsersAndDecoders;
using System.Collections.Generic;
using static Contracts.Enums;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{

    public class Set_Request_With_List : Set_Request
    {
        public List<Cosem_Attribute_Descriptor_With_Selection> attribute_descriptor_list_with_sel;
        public List<TLV> value_list;
        public override TAG tag => TAG.Set_Request_With_List;

        /// <summary>
        /// Stores both lists as given; serializing a null list throws when its Count is read.
        /// </summary>
        public Set_Request_With_List(
            InvokeID_and_priority invokeID_pri,
            List<Cosem_Attribute_Descriptor_With_Selection> List_cosem_att_des,
            List<TLV> valueList)
        {
            attribute_descriptor_list_with_sel = List_cosem_att_des;
            this.setRequestStatus = SetRequest.SET_REQUEST_WITH_LIST;
            invokeID_and_priority = invokeID_pri;
            value_list = valueList;

        }
        
        public override  List<byte> toByteList()
        {
            List<byte> bL = new List<byte>();
            bL.Add((byte)apduTAG);
            bL.Add((byte)setRequestStatus);
            bL.AddRange(invokeID_and_priority.toByteList());
            bL.AddRange(attribute_descriptor_list_with_sel_ToByteList());
            bL.AddRange(value_list_ToByteList());
            return bL;
        }

        /// <summary>
        /// Writes an A-XDR variable-length count of descriptors, then each descriptor's bytes; an
        /// empty list yields only the count.
        /// </summary>
        public List<byte> attribute_descriptor_list_with_sel_ToByteList()
        {
            List<byte> bL = new List<byte>();
            bL.AddRange(Axdr.MakeVariableLength((uint) attribute_descriptor_list_with_sel.Count));
            foreach (Cosem_Attribute_Descriptor_With_Selection a in attribute_descriptor_list_with_sel)
            {
                bL.AddRange(a.toByteList());
            }

            return bL;
        }
        /// <summary>
        /// Follows the same pattern for values: the count prefix, then each TLV encoded by
        /// TlvAxdr.TLV_toDATA. The two counts are written independently of each other.
        /// </summary>
        public List<byte> value_list_ToByteList()
        {
            List<byte> bL = new List<byte>();
            bL.AddRange(Axdr.MakeVariableLength((uint)value_list.Count));
            foreach (TLV a in value_list)
            {
                bL.AddRange(TlvAxdr.TLV_toDATA(a));
            }

            return bL;
        }
    }
}
