using Contracts;
using static Contracts.Enums;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using Range_descriptor = DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses.Range_descriptor;
using Entry_Descriptor = DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses.Entry_Descriptor;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    /// <summary>
    /// Get request built through the normal path but with any range's selected-value filter
    /// removed.
    /// </summary>
    public class Get_Request_Normal_NonSelective : Get_Request_Normal
    {

        /// <summary>
        /// clears the selected values of a given range
        /// <param name="range">A non selctive request should have range : null</param>
        /// <param name="entry">A non selctive request entry : null</param>
        /// </summary>
        public Get_Request_Normal_NonSelective(InvokeID_and_priority invokeID_pri, Cosem_Attribute_Descriptor cosem_att_des, Range_descriptor range, Entry_Descriptor entry) : base(invokeID_pri, cosem_att_des, range, entry)
        {
            // This changes the range object the caller passed in, not a copy, so the caller will
            // see selectedValues set to null.
            if (range != null)
                range.selectedValues = null;
        }
    }
}
