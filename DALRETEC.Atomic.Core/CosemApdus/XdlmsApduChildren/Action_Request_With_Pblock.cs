/*
 * Builds the action request that carries a further parameter block with no descriptors, and works
 * out how much block data fits under a size limit. toByteList writes the tag, the request-status
 * byte, the invoke id and the data block, in that order. sizeOfPayLoad adds the two one-byte
 * headers and the invoke-id size, then passes the rest of maxSize to DataBlock_SA.
 */
using System;
using System.Collections.Generic;
using ParsersAndDecoders;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public class Action_Request_With_Pblock : Action_Request
    {
        public override TAG tag
        {
            get
            {
                return TAG.Action_Request_With_Pblock;
            }
        }

        public DataBlock_SA dataBlockSa;

        public Action_Request_With_Pblock(InvokeID_and_priority _invokeID_and_priority, DataBlock_SA _dataBlockSa)
        {
            this.invokeID_and_priority = _invokeID_and_priority;
            this.dataBlockSa = _dataBlockSa;
            this.ActionRequestStatus = ActionRequest.ACTION_REQUEST_WITH_PBLOCK;
        }

        public override List<byte> toByteList()
        {
            List<byte> l = new List<byte>();
            l.Add((byte)apduTAG);
            l.Add((byte)ActionRequestStatus);
            l.AddRange(invokeID_and_priority.toByteList());
            l.AddRange(dataBlockSa.toDATA());
            return l;
        }
        public static int sizeOfPayLoad(int maxSize)
        {
            try
            {
                int size = 0;

                size += 1; //precident byte
                size += 1;// TotalAction_Request_With_Pblock Atag
                size += Convert.ToInt32(InvokeID_and_priority.sizeOF); //InvokeID_and_priority

                // A negative result means maxSize cannot hold this header plus the block's own
                // overhead, so an exception is raised instead of returning that value.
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
