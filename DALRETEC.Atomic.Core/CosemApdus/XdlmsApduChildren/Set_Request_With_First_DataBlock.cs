/*
 * Builds the first set request of a block transfer: it names the target attribute, optionally with
 * a range or entry selective-access descriptor, and carries the first DataBlock_SA. The public
 * constructor picks one of three private setup overloads, depending on which descriptor is
 * non-null, and fills the fields that toByteList writes in a fixed order. The static sizeOfPayLoad
 * recomputes the header length of that same layout to find how many bytes are left for block data
 * under a size limit. Its byte count therefore has to change whenever toByteList does.
 */
using System;
using System.Collections.Generic;
using static Contracts.Enums;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public class Set_Request_With_First_DataBlock : Set_Request
    {
        public Cosem_Attribute_Descriptor cosem_attribute_descriptor;
        public Access_Selection access_selection;
        public Access_Selector access_selector;
        public Range_descriptor range_descriptor;
        public Entry_Descriptor entry_descriptor;
        public DataBlock_SA dataBlockSa;
        public override TAG tag => TAG.Set_Request_With_First_DataBlock;

        /// <summary>
        /// No-selection setup; access_selector and both descriptors keep their defaults, and
        /// toByteList never reads them.
        /// </summary>
        private void setup_Set_Request_With_First_DataBlock(InvokeID_and_priority invokeID_pri,
            Cosem_Attribute_Descriptor cosem_att_des,
           DataBlock_SA dataBlock)
        {
            access_selection = Access_Selection.NO_ACCESS_SELECTION;
            cosem_attribute_descriptor = cosem_att_des;
            this.invokeID_and_priority = invokeID_pri;
            setRequestStatus = SetRequest.SET_REQUEST_WITH_FIRST_DATABLOCK;
            this.dataBlockSa = dataBlock;
        }
        /// <summary>
        /// Range setup: selective access with RANGE_DESCRIPTOR, so the selector byte and the range
        /// descriptor's DATA are written before the block.
        /// </summary>
        private void setup_Set_Request_With_First_DataBlock(InvokeID_and_priority invokeID_pri,
            Cosem_Attribute_Descriptor cosem_att_des,
            DataBlock_SA dataBlock,
            Range_descriptor range_descriptor)
        {
            access_selection = Access_Selection.SELECTIVE_ACCESS;
            this.access_selector = Access_Selector.RANGE_DESCRIPTOR;
            this.range_descriptor = range_descriptor;
            cosem_attribute_descriptor = cosem_att_des;
            this.invokeID_and_priority = invokeID_pri;
            setRequestStatus = SetRequest.SET_REQUEST_WITH_FIRST_DATABLOCK;
            this.dataBlockSa = dataBlock;
        }
        /// <summary>
        /// Entry setup, the same as the range one but with ENTRY_DESCRIPTOR and entry_descriptor.
        /// </summary>
        private void setup_Set_Request_With_First_DataBlock(InvokeID_and_priority invokeID_pri,
            Cosem_Attribute_Descriptor cosem_att_des,
            DataBlock_SA dataBlock,
            Entry_Descriptor entry_descriptor)
        {
            access_selection = Access_Selection.SELECTIVE_ACCESS;
            this.access_selector = Access_Selector.ENTRY_DESCRIPTOR;
            this.entry_descriptor = entry_descriptor;
            cosem_attribute_descriptor = cosem_att_des;
            this.invokeID_and_priority = invokeID_pri;
            setRequestStatus = SetRequest.SET_REQUEST_WITH_FIRST_DATABLOCK;
            this.dataBlockSa = dataBlock;
        }
        public Set_Request_With_First_DataBlock(
            InvokeID_and_priority invokeID_pri,
            Cosem_Attribute_Descriptor cosem_att_des,
            DataBlock_SA dataBlock,
            Range_descriptor range,
            Entry_Descriptor entry)
        {
            // Range takes priority when both descriptors are passed; with neither, no selective
            // access is encoded.
            if (range == null && entry == null)
            {
                setup_Set_Request_With_First_DataBlock(invokeID_pri, cosem_att_des, dataBlock);
            }
            else if (range != null)
            {
                setup_Set_Request_With_First_DataBlock(invokeID_pri, cosem_att_des, dataBlock,
                    range);
            }
            else if (entry != null)
            {
                setup_Set_Request_With_First_DataBlock(invokeID_pri, cosem_att_des, dataBlock,
                    entry);
            }
        }
        public override List<byte> toByteList()
        {
            List<byte> bL = new List<byte>();
            bL.Add((byte)apduTAG);
            bL.Add((byte)setRequestStatus);
            bL.AddRange(invokeID_and_priority.toByteList());
            bL.AddRange(cosem_attribute_descriptor.toByteList());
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
            // The data block comes after all attribute and selection fields.
            bL.AddRange(dataBlockSa.toDATA());
            return bL;
        }
    public static int sizeOfPayLoad(InvokeID_and_priority invokeID_pri, Cosem_Attribute_Descriptor cosem_att_des,
        Range_descriptor range, Entry_Descriptor entry,
        int maxSize)
    {
        try
        {
            // A throwaway request with an empty data block is built only so that the constructor
            // makes the same selection choice the real request would.
            Set_Request_With_First_DataBlock sri = new Set_Request_With_First_DataBlock(invokeID_pri,
                cosem_att_des,
                new DataBlock_SA(0,1,new List<byte>()),
                range,
                entry);
            // Three fixed header bytes: tag, status and one invoke-id byte.
            int retbytesCount = 0;
            retbytesCount++;// (byte)apduTAG
            retbytesCount++;//setRequestStatus
            retbytesCount += Convert.ToInt32(1u);//invokeID_and_priority
            retbytesCount += sri.cosem_attribute_descriptor.toByteList().Count;
            // The access-selection byte, which is present in every layout.
            retbytesCount++;
            switch (sri.access_selection)
            {
                case Access_Selection.NO_ACCESS_SELECTION:
                    break;
                case Access_Selection.SELECTIVE_ACCESS:
                    // The selector byte, then the length of the descriptor's own DATA.
                    retbytesCount++;
                    switch (sri.access_selector)
                    {
                        case Access_Selector.RANGE_DESCRIPTOR:
                            retbytesCount += sri.range_descriptor.toDATA().Count;
                            break;
                        case Access_Selector.ENTRY_DESCRIPTOR:
                            retbytesCount += sri.entry_descriptor.toDATA().Count;
                            break;
                    }
                    break;
            }

            // Example: a 9-byte attribute descriptor with a 20-byte range descriptor gives 3 + 9 +
            // 1 + 1 + 20 = 34 header bytes, so maxSize 256 leaves 222 for
            // DataBlock_SA.sizeOfPayLoad.
            int leftMaxBlockSize = maxSize - retbytesCount;
                int leftDataBlockCount = DataBlock_SA.sizeOfPayLoad(leftMaxBlockSize);
                // A negative count means the header does not fit the limit and is raised as an
                // exception; the catch only rethrows it with its stack intact.
                if (leftDataBlockCount < 0) { throw new Exception(
                    "Max receiving block size Of the Meter is less than the Headend request"); }
                return leftDataBlockCount;
            }
            catch (Exception e) { throw; }
        }
    }
}
