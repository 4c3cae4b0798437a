/*
 * Builds a normal set request that writes one attribute value, and turns it into bytes. The public
 * constructor picks one of three private setup overloads, depending on which descriptor is
 * non-null. Each overload fills the shared fields that toByteList then writes in a fixed order:
 * APDU tag, request status, invoke id, attribute descriptor, access selection, an optional
 * selector with its descriptor, and finally the value TLV.
 */
using System.Collections.Generic;
using Contracts;
using static Contracts.Enums;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using static Contracts.Data_Formats;
using ParsersAndDecoders;
using Range_descriptor = DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses.Range_descriptor;
using Entry_Descriptor = DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses.Entry_Descriptor;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    
    public class Set_Request_Normal : Set_Request
    {
        public Cosem_Attribute_Descriptor cosem_attribute_descriptor;
        public Access_Selection access_selection;
        public Access_Selector access_selector;
        public Range_descriptor range_descriptor;
        public Entry_Descriptor entry_descriptor;
        public Data data;
        public TLV tlv;

        public override TAG tag => TAG.Set_Request_Normal;
        /// <summary>
        /// Setup without selective access; access_selector and both descriptors keep their
        /// defaults, and toByteList never reads them.
        /// </summary>
        private void setup_Set_Request_Normal(InvokeID_and_priority invokeID_pri,
            Cosem_Attribute_Descriptor cosem_att_des,Data d,TLV t)
        {
            access_selection = Access_Selection.NO_ACCESS_SELECTION;
            cosem_attribute_descriptor = cosem_att_des;
            this.invokeID_and_priority = invokeID_pri;
            setRequestStatus = SetRequest.SET_REQUEST_NORMAL;
            data = d;
            tlv = t;
        }
        /// <summary>
        /// Range setup: marks selective access with RANGE_DESCRIPTOR, so toByteList writes the
        /// selector byte followed by the range descriptor's DATA encoding.
        /// </summary>
        private void setup_Set_Request_Normal(InvokeID_and_priority invokeID_pri,
            Cosem_Attribute_Descriptor cosem_att_des,Data d ,TLV t , Range_descriptor range_descriptor)
        {
            access_selection = Access_Selection.SELECTIVE_ACCESS;
            this.access_selector = Access_Selector.RANGE_DESCRIPTOR;
            this.range_descriptor = range_descriptor;
            cosem_attribute_descriptor = cosem_att_des;
            this.invokeID_and_priority = invokeID_pri;
            setRequestStatus = SetRequest.SET_REQUEST_NORMAL;
            data= d;
            tlv = t;
        }
        /// <summary>
        /// Entry setup, the same as the range one but with ENTRY_DESCRIPTOR and entry_descriptor.
        /// </summary>
        private void setup_Set_Request_Normal(InvokeID_and_priority invokeID_pri,
            Cosem_Attribute_Descriptor cosem_att_des, Data d ,TLV t ,Entry_Descriptor entry_descriptor)
        {
            access_selection = Access_Selection.SELECTIVE_ACCESS;
            this.access_selector = Access_Selector.ENTRY_DESCRIPTOR;
            this.entry_descriptor = entry_descriptor;
            cosem_attribute_descriptor = cosem_att_des;
            this.invokeID_and_priority = invokeID_pri;
            setRequestStatus = SetRequest.SET_REQUEST_NORMAL;
            data = d;
            tlv = t;
        }

        // here comes construstors
        public Set_Request_Normal(
            InvokeID_and_priority invokeID_pri,
            Cosem_Attribute_Descriptor cosem_att_des,
            Data d , 
            TLV t, Range_descriptor range, Entry_Descriptor entry)
        {
            // When both range and entry are passed, the range branch wins and entry is ignored;
            // when both are null, no selective access is encoded.
            if (range == null && entry == null)
            {
                setup_Set_Request_Normal(invokeID_pri, cosem_att_des,d , t);
            }
            else if (range != null)
            {
                setup_Set_Request_Normal(invokeID_pri, cosem_att_des,d , t,
                    range);
            }
            else if (entry != null)
            {
                setup_Set_Request_Normal(invokeID_pri, cosem_att_des,d , t,
                    entry);
            }
        }
        
        
        
        /// <summary>
        /// Each call builds a new list from the current field values, so fields changed after
        /// construction show up in the output.
        /// </summary>
        public override List<byte> toByteList()
        {
            List<byte> bL = new List<byte>();
            bL.Add((byte)apduTAG);
            bL.Add((byte)setRequestStatus);
            bL.AddRange(invokeID_and_priority.toByteList());
            bL.AddRange(cosem_attribute_descriptor.toByteList());
            // The access-selection byte always follows the descriptor; only SELECTIVE_ACCESS adds
            // the selector byte and its descriptor after it.
            bL.Add((byte)access_selection);
            switch (access_selection)
            {
                case Access_Selection.NO_ACCESS_SELECTION:
                    break;
                case Access_Selection.SELECTIVE_ACCESS:
                    bL.Add((byte)access_selector);
                    switch (access_selector)
                    {
                        case Access_Selector.RANGE_DESCRIPTOR:
                            bL.AddRange(range_descriptor.toDATA());
                            break;
                        case Access_Selector.ENTRY_DESCRIPTOR:
                            bL.AddRange(entry_descriptor.toDATA());
                            break;
                    }
                    break;
            }
            // The value is written last, encoded from tlv through TlvAxdr.TLV_toDATA.
            bL.AddRange(TlvAxdr.TLV_toDATA(tlv));

            return bL;
        }
    }
}
