/*
 * Turns one structure TLV into a SAP and a logical device name. Child 0 is unboxed to ushort, and
 * child 1, a hex string, is converted to ASCII.
 */
using Contracts;
using System;

namespace DALRETEC.Atomic.Core.Classes.Class17Components
{
    public class asslist_element
    {
        public ushort SAP;
        public String logicalDeviceName;

        public static asslist_element fillByTlv(TLV tlv)
        {
            try
            {
                asslist_element list = new asslist_element();
                // Unboxing to ushort throws InvalidCastException unless the first child holds a
                // boxed ushort, as the long_unsigned case of TLV_Reader produces.
                list.SAP = (ushort)(((TlvStruct)tlv.val).tlvs[0].val);
                list.logicalDeviceName = Utility.ConvertHexStrToAsciiStr((String)((TlvStruct)tlv.val).tlvs[1].val);

                return list;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
