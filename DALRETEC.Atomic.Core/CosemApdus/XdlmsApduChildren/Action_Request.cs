/*
 * Encodes the four kinds of action request into bytes: a normal call, a call with lists, the first
 * parameter block, and a request for the next parameter block. Each subclass constructor stores
 * its parts and fixes ActionRequestStatus. Each toByteList then writes the APDU tag, that status
 * byte and the invoke-id/priority bytes, followed by a body of its own. Before building the
 * first-block request, a caller can use Action_Request_With_First_Pblock.sizeOfPayLoad to size the
 * block so it fits a limit.
 */
using Contracts;
using static Contracts.Enums;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using ParsersAndDecoders;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    /// <summary>
    /// Shared base for the variants. Every toByteList writes apduTAG first, followed by
    /// ActionRequestStatus as the choice byte that says which variant follows.
    /// </summary>
    public class Action_Request : XDLMS_APDU
    {
        public ActionRequest ActionRequestStatus;
        public InvokeID_and_priority invokeID_and_priority;
        /// <summary>
        /// Counts the single status byte written after the tag; sizeOfPayLoad adds it to the header
        /// total.
        /// </summary>
        public const int ACTION_REQUEST_STATUS_SIZE = 1;

        public override APDU_TAG apduTAG { get { return APDU_TAG.action_request; } }
    }

    public class Action_Request_Normal : Action_Request
    {
        public Cosem_Method_Descriptor cosem_method_descriptor;
        public Contracts.Data_Formats.Data data;
        public TLV tlv;
        public override TAG tag
        {
            get { return TAG.Action_Request_Normal; }
        }
        /// <summary>
        /// The status is fixed to the normal choice. Passing a null TLV is allowed and produces the
        /// encoding for a call without parameters.
        /// </summary>
        public Action_Request_Normal(InvokeID_and_priority _invokeID_and_priority, Cosem_Method_Descriptor _cosem_method_descriptor , TLV t)
        {
            this.invokeID_and_priority = _invokeID_and_priority;
            this.cosem_method_descriptor = _cosem_method_descriptor;
            this.tlv = t;
            ActionRequestStatus = ActionRequest.ACTION_REQUEST_NORMAL;
        }
       
        /// <summary>
        /// The layout is tag, status, invoke-id/priority, method descriptor, then the parameter
        /// section.
        /// </summary>
        public override List<byte> toByteList()
        {
            List<byte> result = new List<byte>();
            result.Add((byte)apduTAG);
            result.Add((byte)ActionRequestStatus);
            result.AddRange(this.invokeID_and_priority.toByteList());
            result.AddRange(this.cosem_method_descriptor.toByteList());
            // A single 0 byte marks the absence of parameters.
            if (this.tlv == null)
            {
                result.Add(0);
            }
            else
            {
                // With ActionForTFC set, the 1 byte that marks present parameters is left out and
                // the data follows the descriptor directly.
                if(!DALRETEC.Atomic.Common.ConfigurableConsts.ActionForTFC)
                {
                    result.Add(1);
                }
                // Converts the TLV tree into A-XDR data bytes through TlvAxdr.
                result.AddRange(TlvAxdr.TLV_toDATA(this.tlv));
            }
            
            string hh = Contracts.Utility.ConvertToHexStringWithout(result.ToArray());
            return result;
        }
    }
    public class Action_Request_With_List : Action_Request
    {
        public List<Cosem_Method_Descriptor> cosem_method_descriptor_list;
        public List<TLV> value_list; // value actually not of Data_Format type
        public override TAG tag
        {
            get { return TAG.Action_Request_With_List; }
        }
        /// <summary>
        /// Both lists must be non-null, because toByteList reads their Count.
        /// </summary>
        public Action_Request_With_List(InvokeID_and_priority _invokeID_and_priority,
            List<Cosem_Method_Descriptor> _cosem_method_descriptor_list, List<TLV> _value_list)
        {
            this.invokeID_and_priority = _invokeID_and_priority;
            this.cosem_method_descriptor_list = _cosem_method_descriptor_list;
            this.value_list = _value_list;
            this.ActionRequestStatus = ActionRequest.ACTION_REQUEST_WITH_LIST;
        }
        /// <summary>
        /// Writes every descriptor as one counted list, then every value as a second counted list,
        /// rather than interleaving pairs. For example, two methods give count 2, desc1, desc2,
        /// count 2, val1, val2.
        /// </summary>
        public override List<byte> toByteList()
        {
            List<byte> result = new List<byte>();
            result.Add((byte)this.apduTAG);
            result.Add((byte)ActionRequestStatus);
            result.AddRange(this.invokeID_and_priority.toByteList());
            result.AddRange(cosem_method_descriptor_list_ToByteList());
            result.AddRange(value_list_ToByteList());
            return result;
        }
        /// <summary>
        /// The count is written by Axdr.MakeVariableLength, so it is a single byte only when the
        /// count is small. The descriptors follow in list order.
        /// </summary>
        public List<byte> cosem_method_descriptor_list_ToByteList()
        {
            List<byte> result = new List<byte>();
            // Each list is prefixed by its element count in A-XDR variable-length form.
            result.AddRange(Axdr.MakeVariableLength((uint)this.cosem_method_descriptor_list.Count));
            foreach (Cosem_Method_Descriptor cosemMethodDesc in this.cosem_method_descriptor_list)
            {
                result.AddRange(cosemMethodDesc.toByteList());
            }
            return result;
        }


        /// <summary>
        /// Values are written as bare A-XDR data with no presence byte, unlike the normal variant.
        /// </summary>
        public List<byte> value_list_ToByteList()
        {
            List<byte> result = new List<byte>();
            result.AddRange(Axdr.MakeVariableLength((uint)this.value_list.Count));
            foreach (var value in this.value_list)
            {
                result.AddRange(TlvAxdr.TLV_toDATA(value));
            }
            return result;
        }
    }
    /// <summary>
    /// Asks for the next parameter block of a transfer already in progress, so it carries only the
    /// block number and no descriptor.
    /// </summary>
    public class Action_Request_Next_Pblock : Action_Request
    {
        public uint block_number;
        public override TAG tag
        {
            get { return TAG.Action_Request_Next_Pblock; }
        }
        public Action_Request_Next_Pblock(InvokeID_and_priority i, uint blk_number)
        {
            this.invokeID_and_priority = i;
            this.block_number = blk_number;
            ActionRequestStatus = ActionRequest.ACTION_REQUEST_NEXT_PBLOCK;
        }
        /// <summary>
        /// Always produces tag, status and invoke-id bytes followed by four block-number bytes.
        /// </summary>
        public override List<byte> toByteList()
        {
            List<byte> result = new List<byte>();
            result.Add((byte)apduTAG);
            result.Add((byte)ActionRequestStatus);
            result.AddRange(this.invokeID_and_priority.toByteList());
            // Writes the 32-bit block number big-endian by reversing the little-endian
            // BitConverter bytes; e.g. 2 gives 00 00 00 02.
            byte[] arr_block_number = BitConverter.GetBytes(this.block_number);
            result.Add(arr_block_number[3]);
            result.Add(arr_block_number[2]);
            result.Add(arr_block_number[1]);
            result.Add(arr_block_number[0]);
            return result;
        }
    }

    /// <summary>
    /// Opens a block transfer. The method descriptor is sent once, here, and the first DataBlock_SA
    /// follows it.
    /// </summary>
    public class Action_Request_With_First_Pblock : Action_Request
    {
        public Cosem_Method_Descriptor cosem_method_descriptor;
        public DataBlock_SA dataBlockSa;
        public override TAG tag
        {
            get { return TAG.Action_Request_With_First_Pblock; }
        }
        public Action_Request_With_First_Pblock(InvokeID_and_priority _invokeID_and_priority, Cosem_Method_Descriptor _cosem_method_descriptor, DataBlock_SA _dataBlockSa)
        {
            this.invokeID_and_priority = _invokeID_and_priority;
            this.cosem_method_descriptor = _cosem_method_descriptor;
            this.dataBlockSa = _dataBlockSa;
            this.ActionRequestStatus = ActionRequest.ACTION_REQUEST_WITH_FIRST_PBLOCK;
        }
        public override List<byte> toByteList()
        {
            List<byte> result = new List<byte>();
            result.Add((byte)apduTAG);
            result.Add((byte)ActionRequestStatus);
            result.AddRange(this.invokeID_and_priority.toByteList());
            result.AddRange(this.cosem_method_descriptor.toByteList());
            // The block's own encoding comes from DataBlock_SA.toDATA, with no extra presence or
            // count byte added in front.
            result.AddRange(this.dataBlockSa.toDATA());
            return result;
        }
        /// <summary>
        /// Returns how much block data fits in maxSize after the tag, status, invoke-id byte(s) and
        /// descriptor; it throws if the headers alone leave no room.
        /// </summary>
        public static int sizeOfPayLoad(Cosem_Method_Descriptor cosem_method_descriptor, int maxSize)
        {
            // The descriptor is serialised here only so its byte length can be counted. The catch
            // rethrows the original exception unchanged, including the one thrown below.
            try
            {
                int size = 0;
                size += ACTION_REQUEST_STATUS_SIZE;
                size += APDU.APDU_TAG_SIZE;
                size += Convert.ToInt32(InvokeID_and_priority.sizeOF);
                size += cosem_method_descriptor.toByteList().Count;
                // DataBlock_SA.sizeOfPayLoad receives the room left after the headers. For
                // example, with maxSize 200 and headers of 12 bytes, it gets 188. A negative
                // result means the headers alone exceed maxSize.
                int dataBlockSize = DataBlock_SA.sizeOfPayLoad(maxSize - size);
                if (dataBlockSize < 0)
                {
                    throw new Exception("Max receiving block size Of the Meter is less than the Headend request");
                }
                return dataBlockSize;
            }
            catch (Exception)
            {
                throw ;
            }
        }
    }
}
