/*
 * Get request that reads several attributes in one APDU. toByteList writes the tag, the status and
 * the invoke id, then an A-XDR count of descriptors, then each descriptor's bytes in list order.
 */
using System.Collections.Generic;
using System.Linq;
using Contracts;
using static Contracts.Enums;
using ParsersAndDecoders;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public class Get_Request_With_List : Get_Request
    {
        public override TAG tag
        {
            get
            {
                return TAG.Get_Request_With_List;
            }
        }
        public List<Cosem_Attribute_Descriptor_With_Selection> attribute_descriptor_list_with_sel;


        public Get_Request_With_List(InvokeID_and_priority invokeID_pri, List<Cosem_Attribute_Descriptor_With_Selection> List_cosem_att_des)
        {
            // The list is stored by reference, so any changes the caller makes before serializing
            // appear in the output.
            this.attribute_descriptor_list_with_sel = List_cosem_att_des;
            getRequestStatus = GetRequest.GET_REQUEST_WITH_LIST;
            invokeID_and_priority = invokeID_pri;
        }
        public override List<byte> toByteList()
        {
            List<byte> l = new List<byte>();
            l.Add((byte)apduTAG);
            l.Add((byte)getRequestStatus);
            l.AddRange(invokeID_and_priority.toByteList());
            // The count uses a variable-length encoding. An empty list still emits its count
            // field, and a null list throws here when Count is read.
            l.AddRange(Axdr.MakeVariableLength((uint)attribute_descriptor_list_with_sel.Count));
            foreach (Cosem_Attribute_Descriptor_With_Selection c in attribute_descriptor_list_with_sel)
            {
                l.AddRange(c.toByteList());
            }
            return l;
        }
    }

}
