/*
 * Builds the first request of a block transfer that sets several attributes: the full descriptor
 * list with selection is written, then the first DataBlock_SA. sizeOfPayLoad measures that same
 * header to find how many bytes a block may carry under a size limit.
 */
using System;
using System.Collections.Generic;
using Contracts;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using ParsersAndDecoders;
using static Contracts.Enums;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{

    public class Set_Request_With_List_And_First_Datablock : Set_Request
    {
        public List<Cosem_Attribute_Descriptor_With_Selection> attribute_descriptor_list_with_sel;
        public DataBlock_SA dataBlockSa;

        public override TAG tag => TAG.Set_Request_With_List_And_First_DataBlock;


        /// <summary>
        /// Private constructor that starts from a fresh invoke id, an empty descriptor list and an
        /// empty data block.
        /// </summary>
        private Set_Request_With_List_And_First_Datablock()
        {
            invokeID_and_priority = new InvokeID_and_priority();
            attribute_descriptor_list_with_sel = new List<Cosem_Attribute_Descriptor_With_Selection>();
            dataBlockSa = new DataBlock_SA(0,1,new List<byte>());
            setRequestStatus = SetRequest.SET_REQUEST_WITH_LIST_AND_FIRST_DATABLOCK;
        }
        public Set_Request_With_List_And_First_Datablock(
            InvokeID_and_priority invokeID_pri,
            List<Cosem_Attribute_Descriptor_With_Selection> List_cosem_att_des,
            DataBlock_SA dataBlockSa)
        {
            attribute_descriptor_list_with_sel = List_cosem_att_des;
            this.setRequestStatus = SetRequest.SET_REQUEST_WITH_LIST_AND_FIRST_DATABLOCK;
            invokeID_and_priority = invokeID_pri;
            this.dataBlockSa = dataBlockSa;
        }
        public override List<byte> toByteList()
        {
            List<byte> bL = new List<byte>();
            bL.Add((byte)apduTAG);
            bL.Add((byte)setRequestStatus);
            bL.AddRange(invokeID_and_priority.toByteList());
            // Count prefix for the descriptor list, then each descriptor's bytes.
            bL.AddRange(Axdr.MakeVariableLength((uint)attribute_descriptor_list_with_sel.Count));
            foreach (Cosem_Attribute_Descriptor_With_Selection a in attribute_descriptor_list_with_sel)
            {
                bL.AddRange(a.toByteList());
            }
            bL.AddRange(dataBlockSa.toDATA());
            return bL;
        }
        public static int sizeOfPayLoad(List<Cosem_Attribute_Descriptor_With_Selection> List_cosem_att_des,
            int maxSize)
        {
            try
            {
                int retbytesCount = 0;
                retbytesCount++;// (byte)apduTAG
                retbytesCount++;//setRequestStatus
                retbytesCount += Convert.ToInt32(1u);//invokeID_and_priority
                // The prefix length from Utility.determineArrayLength has to match what
                // Axdr.MakeVariableLength writes in toByteList, or the computed room will be off.
                retbytesCount += Utility.determineArrayLength((uint)List_cosem_att_des.Count);
                foreach (Cosem_Attribute_Descriptor_With_Selection a in List_cosem_att_des)
                {
                    retbytesCount += a.toByteList().Count;
                }
                // Example: two 12-byte descriptors with a 1-byte prefix give 3 + 1 + 24 = 28
                // header bytes, so maxSize 128 leaves 100 for DataBlock_SA.sizeOfPayLoad.
                int leftMaxBlockSize = maxSize - retbytesCount;
                int leftDataBlockCount = DataBlock_SA.sizeOfPayLoad(leftMaxBlockSize);
                // A negative remainder means the descriptors alone exceed the limit; this ends in
                // an exception, which the catch rethrows unchanged.
                if (leftDataBlockCount < 0) { throw new Exception("Max receiving block size Of the Meter is less than the Headend request"); }
                return leftDataBlockCount;
            }
            catch (Exception e) { throw; }
        }
    }
}
