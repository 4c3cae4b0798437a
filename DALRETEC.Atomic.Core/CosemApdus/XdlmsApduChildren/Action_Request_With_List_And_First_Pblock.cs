/*
 * Builds the action request that carries a list of method descriptors plus the first parameter
 * block, and works out how much block data fits under a size limit. toByteList writes the APDU
 * tag, the request-status byte and the invoke id. It then writes an A-XDR count, each descriptor's
 * bytes in list order, and finally the data block. sizeOfPayLoad repeats that header layout,
 * subtracts its length from maxSize, and asks DataBlock_SA how much room is left.
 */
using System;
using System.Collections.Generic;
using Contracts;
using ParsersAndDecoders;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public class Action_Request_With_List_And_First_Pblock : Action_Request
    {
        public override TAG tag
        {
            get
            {
                return TAG.Action_Request_With_List_And_First_Pblock;
            }
        }
        public List<Cosem_Method_Descriptor> cosem_method_descriptor_list;

        public DataBlock_SA dataBlockSa;

        public Action_Request_With_List_And_First_Pblock(InvokeID_and_priority _invokeID_and_priority, List<Cosem_Method_Descriptor> _cosem_method_descriptor_list, DataBlock_SA _dataBlockSa)
        {
            this.invokeID_and_priority = _invokeID_and_priority;
            this.cosem_method_descriptor_list = _cosem_method_descriptor_list;
            this.dataBlockSa = _dataBlockSa;
            this.ActionRequestStatus = ActionRequest.ACTION_REQUEST_WITH_LIST_AND_FIRST_PBLOCK;
        }

        public override List<byte> toByteList()
        {
            List<byte> l = new List<byte>();
            l.Add((byte)apduTAG);
            l.Add((byte)ActionRequestStatus);
            l.AddRange(invokeID_and_priority.toByteList());
            // The count must come before the descriptors so the receiver knows how many to read.
            // Its own byte length changes with the count, which is why sizeOfPayLoad measures it
            // separately.
            l.AddRange(Axdr.MakeVariableLength((uint)cosem_method_descriptor_list.Count));
            foreach (Cosem_Method_Descriptor c in cosem_method_descriptor_list)
            {
                l.AddRange(c.toByteList());
            }
            l.AddRange(dataBlockSa.toDATA());
            return l;
        }

        /// <summary>
        /// Returns the room left for block data, not the header size. Each descriptor is fully
        /// serialized just to measure its length. A negative capacity means the header alone is
        /// larger than maxSize, and it turns into an exception; the catch only rethrows.
        /// </summary>
        public static int sizeOfPayLoad(List<Cosem_Method_Descriptor> cosem_method_descriptor_list, int maxSize)
        {
            try
            {
                int size = 0;

                size += 1; //precident byte
                size += 1;//TotalAction_Request_With_List_And_First_Pblock Atag
                size += Convert.ToInt32(InvokeID_and_priority.sizeOF );//InvokeID_and_priority
                size += Contracts.Utility.determineArrayLength((uint)cosem_method_descriptor_list.Count);//cosem_method_descriptor_list size
                foreach (Cosem_Method_Descriptor cosem_Method_Descriptor in cosem_method_descriptor_list)
                {
                    size += cosem_Method_Descriptor.toByteList().Count;
                }

                int dataBlockSaSize = DataBlock_SA.sizeOfPayLoad(maxSize - size);
                if (dataBlockSaSize < 0)
                {
                    throw new Exception("Max receiving block size Of the Meter is less than the Headend request");
                }
                return dataBlockSaSize;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
