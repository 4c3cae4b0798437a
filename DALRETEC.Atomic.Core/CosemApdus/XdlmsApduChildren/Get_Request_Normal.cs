/*
 * Builds and serializes a get request for one attribute. The public constructor chooses one of
 * three private setup overloads by which descriptor is non-null, and each overload sets the invoke
 * id, the attribute descriptor and the GET_REQUEST_NORMAL choice, plus the access-selection flag.
 * For selective access it also sets the selector and stores only the matching descriptor.
 * toByteList then reads these public fields back, so the flag and selector set at construction
 * decide which descriptor gets written.
 */
using System.Collections.Generic;
using Contracts;
using static Contracts.Enums;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using Range_descriptor = DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses.Range_descriptor;
using Entry_Descriptor = DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses.Entry_Descriptor;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    /// <summary>
    /// Get request for one attribute, with an optional range or entry selective access.
    /// </summary>
    public class Get_Request_Normal : Get_Request
    {
        public override TAG tag
        {
            get
            {
                return TAG.Get_Request_Normal;
            }
        }
        public Cosem_Attribute_Descriptor cosem_attribute_descriptor;
        public Access_Selection access_selection;
        public Access_Selector access_selector;
        public Range_descriptor range_descriptor;
        public Entry_Descriptor entry_descriptor;

        private void setup_Get_Request_Normal(InvokeID_and_priority invokeID_pri, Cosem_Attribute_Descriptor cosem_att_des)
        {
            // Leaves access_selector and both descriptor fields at their defaults, which
            // toByteList never reads when there is no selective access.
            access_selection = Access_Selection.NO_ACCESS_SELECTION;
            cosem_attribute_descriptor = cosem_att_des;
            invokeID_and_priority = invokeID_pri;
            getRequestStatus = GetRequest.GET_REQUEST_NORMAL;
        }
        private void setup_Get_Request_Normal(InvokeID_and_priority invokeID_pri, Cosem_Attribute_Descriptor cosem_att_des, Range_descriptor range_descriptor)
        {
            access_selection = Access_Selection.SELECTIVE_ACCESS;
            // RANGE_DESCRIPTOR is what later routes toByteList to range_descriptor, while
            // entry_descriptor stays unset.
            access_selector = Access_Selector.RANGE_DESCRIPTOR;
            this.range_descriptor = range_descriptor;
            cosem_attribute_descriptor = cosem_att_des;
            invokeID_and_priority = invokeID_pri;
            getRequestStatus = GetRequest.GET_REQUEST_NORMAL;
        }
        private void setup_Get_Request_Normal(InvokeID_and_priority invokeID_pri, Cosem_Attribute_Descriptor cosem_att_des, Entry_Descriptor entry_descriptor)
        {
            access_selection = Access_Selection.SELECTIVE_ACCESS;
            // ENTRY_DESCRIPTOR routes toByteList to entry_descriptor, while range_descriptor stays
            // unset.
            access_selector = Access_Selector.ENTRY_DESCRIPTOR;
            this.entry_descriptor = entry_descriptor;
            cosem_attribute_descriptor = cosem_att_des;
            invokeID_and_priority = invokeID_pri;
            getRequestStatus = GetRequest.GET_REQUEST_NORMAL;
        }
        /// <summary>
        /// If both range and entry are given, range wins and entry is ignored; if both are null,
        /// the request is plain with no selective access.
        /// </summary>
        public Get_Request_Normal(InvokeID_and_priority invokeID_pri, Cosem_Attribute_Descriptor cosem_att_des, Range_descriptor range, Entry_Descriptor entry)
        {
            // For example, range null with entry e skips the first two tests and lands in the
            // entry overload. Range r with entry null takes the range overload.
            if (range == null && entry == null)
            {
                setup_Get_Request_Normal(invokeID_pri, cosem_att_des);
            }
            else if (range != null)
            {
                setup_Get_Request_Normal(invokeID_pri, cosem_att_des, range);
            }
            else if (entry != null)
            {
                setup_Get_Request_Normal(invokeID_pri, cosem_att_des, entry);
            }
        }
        /// <summary>
        /// Order: tag, choice, invoke id, attribute descriptor, access-selection flag, then only
        /// when SELECTIVE_ACCESS the selector byte and its parameters.
        /// </summary>
        public override List<byte> toByteList()
        {
            List<byte> v = new List<byte>();
            v.Add((byte)apduTAG);
            // Every constructor path sets this to GET_REQUEST_NORMAL, so the second byte is the
            // same for all three forms.
            v.Add((byte)getRequestStatus);
            v.AddRange(invokeID_and_priority.toByteList());
            v.AddRange(cosem_attribute_descriptor.toByteList());
            // The flag byte is always written, even for a plain request, so the reader can tell
            // whether selector data follows.
            v.Add((byte)access_selection);
            switch (access_selection)
            {
                case Access_Selection.NO_ACCESS_SELECTION:
                    // A plain request ends right after the flag byte.
                    break;
                case Access_Selection.SELECTIVE_ACCESS:
                    // The selector byte comes before its parameters so the reader knows how to
                    // decode what follows.
                    v.Add((byte)access_selector);
                    // A selector with no matching case writes only the selector byte and no
                    // parameters.
                    switch (access_selector)
                    {
                        case Access_Selector.RANGE_DESCRIPTOR:
                            // The range's toDATA output is appended as is, with no length prefix
                            // added here.
                            v.AddRange(range_descriptor.toDATA());
                            break;
                        case Access_Selector.ENTRY_DESCRIPTOR:
                            v.AddRange(entry_descriptor.toDATA());
                            break;
                    }
                    break;
            }
            return v;
        }
    }
}
