/*
 * Builds a set request that carries a later data block of a transfer, serializing the tag, request
 * status, invoke id and DataBlock_SA in that order. The static sizeOfPayLoad works out how much
 * room is left for block data under a size limit.
 */
using System;
using System.Collections.Generic;
using Contracts;
using static Contracts.Enums;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using ParsersAndDecoders;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public class Set_Request_With_Datablock : Set_Request
    {
        public DataBlock_SA dataBlockSa;
        public override TAG tag => TAG.Set_Request_With_DataBlock;
        

        private void setup_Set_Request_With_Datablock(InvokeID_and_priority invokeID_pri,
           DataBlock_SA dataBlock)
        {

            this.invokeID_and_priority = invokeID_pri;
            this.dataBlockSa = dataBlock;
            setRequestStatus = SetRequest.SET_REQUEST_WITH_DATABLOCK;
        }
        public Set_Request_With_Datablock(
            InvokeID_and_priority invokeID_pri,
            DataBlock_SA dataBlock)
        {
            setup_Set_Request_With_Datablock(invokeID_pri, dataBlock);
        }
        public override List<byte> toByteList()
        {
            List<byte> bL = new List<byte>();
            bL.Add((byte)apduTAG);
            bL.Add((byte)setRequestStatus);
            bL.AddRange(invokeID_and_priority.toByteList());
            bL.AddRange(dataBlockSa.toDATA());
            return bL;
        }
        /// <summary>
        /// Subtracts the 3 header bytes (tag, status and one invoke-id byte) from maxSize and lets
        /// DataBlock_SA.sizeOfPayLoad size what remains; for maxSize 200 it passes 197 on.
        /// </summary>
        public static int sizeOfPayLoad(int maxSize)
        {
            try
            {
                int retbytesCount = 0;
                retbytesCount++; // (byte)apduTAG
                retbytesCount++; //setRequestStatus
                retbytesCount += Convert.ToInt32(1u); //invokeID_and_priority
                int leftMaxBlockSize = maxSize - retbytesCount;
                int leftDataBlockCount = DataBlock_SA.sizeOfPayLoad(leftMaxBlockSize);
                // A negative result means the header alone does not fit the limit, and this is
                // reported as an exception.
                if (leftDataBlockCount < 0) { throw new Exception("Max receiving block size Of the Meter is less than the Headend request"); }
                return leftDataBlockCount;
            }
            catch (Exception e) { throw; }
       }
    }
}
