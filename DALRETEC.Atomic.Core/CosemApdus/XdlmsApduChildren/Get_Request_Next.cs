/*
 * Get request that asks the server for the next data block by number.
 */
using System.Collections.Generic;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using System;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public class Get_Request_Next : Get_Request
    {
        public Get_Request_Next(InvokeID_and_priority i, uint blk_number)
        {
            this.invokeID_and_priority = i;
            this.block_number = blk_number;
            getRequestStatus = GetRequest.GET_REQUEST_NEXT;
        }

        public override TAG tag
        {
            get
            {
                return TAG.Get_Request_Next;
            }
        }
        public uint block_number;// Long-form-unsigned

        /// <summary>
        /// Writes the tag, the status and the invoke id, then block_number as four big-endian
        /// bytes. Taking bytes[3] down to bytes[0] assumes BitConverter is little-endian. For block
        /// 258 the last four bytes are 00 00 01 02.
        /// </summary>
        public override List<byte> toByteList()
        {
            List<byte> v = new List<byte>();
            v.Add((byte)apduTAG);
            v.Add((byte)getRequestStatus);
            v.AddRange(invokeID_and_priority.toByteList());
            byte[] bytes = BitConverter.GetBytes(block_number);

            v.Add(bytes[3]);
            v.Add(bytes[2]);
            v.Add(bytes[1]);
            v.Add(bytes[0]);
            return v;
        }
    }
}
