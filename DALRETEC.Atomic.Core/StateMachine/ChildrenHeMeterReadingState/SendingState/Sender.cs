/*
 * Sends a prepared DLMS/COSEM request to a meter and collects the reply. A routine is chosen by
 * the request's tag: get, set or action, each in a normal or a with-list form. Requests already
 * split into several blocks are sent one at a time, and the block number in each acknowledgement
 * is checked against the block sent. Replies that arrive in blocks are pulled in with next-block
 * requests and merged by CommandReader into one APDU, which is stored on the MeterRequest with a
 * tag. Exceptions are caught only in the two public entry points, which turn them into flags on
 * the request or an error on its readings and return null; the async and blocking halves are
 * parallel copies.
 */
using Contracts;
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren;
using DALRETEC.Atomic.Core.HeadEndModels;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.StateMachine.ChildrenHeMeterReadingState.SendingState
{
    /// <summary>
    /// Talks to a single meter, taken from the state passed to the constructor, and reports failed
    /// readings back to that same state.
    /// </summary>
    public class Sender
    {
        /// <summary>
        /// Used only to report failures: the entry points hand a failed request's readings to its
        /// readingsError.
        /// </summary>
        DlmsStateFoundMeter state;
        /// <summary>
        /// Read from state.meterParent once in the constructor. Every packet in this class goes
        /// through this meter's SendAndReceivePacket methods, so assigning a new meterParent later
        /// does not redirect an existing Sender.
        /// </summary>
        DlmsCosemMeter meter;
        public Sender(DlmsStateFoundMeter state)
        {
            this.state = state;
            this.meter = state.meterParent;
        }
        /// <summary>
        /// Asynchronous entry point. It dispatches on RequestTag and is the only place where the
        /// async helpers' exceptions are caught. A caller therefore gets either the reply APDU or
        /// null with the failure recorded on meterRequest. A tag outside the six handled ones
        /// throws inside the try and ends in the same catch.
        /// </summary>
        public async Task<APDU> SendAsync(MeterRequest meterRequest)
        {
            try
            {
                switch (meterRequest.RequestTag)
                {
                    case TAG.Get_Request_Normal:
                        // The helpers rethrow every exception unchanged, so all failures,
                        // including casts of unexpected reply types, land in the catch below.
                        return await Send_Get_Request_Normal_BlocksAsync(meterRequest);
                    case TAG.Get_Request_With_List:
                        return await Send_Get_Request_With_List_BlocksAsync(meterRequest);
                    case TAG.Set_Request_Normal:
                        return await Send_Set_Request_Normal_BlocksAsync(meterRequest);
                    case TAG.Set_Request_With_List:
                        return await Send_Set_Request_With_List_BlocksAsync(meterRequest);
                    case TAG.Action_Request_Normal:
                        return await Send_Action_Request_Normal_BlocksAsync(meterRequest);
                    case TAG.Action_Request_With_List:
                        return await Send_Action_Request_With_List_BlocksAsync(meterRequest);
                    default:
                        // This message matches none of the association tests below, so an unknown
                        // tag ends as a transfer error on the readings.
                        throw new Exception("RequestTag is Unknown ");
                }
            }
            catch (Exception e)
            {
                // Set for every failure before the message is classified, so callers can test this
                // single flag whichever branch below runs.
                meterRequest.failedToSendOrReceive = true;
                // The message is matched by substring, in this order, and a message matching
                // several tests gets only the first flag. The two association cases leave the
                // readings' quality untouched, unlike the final branch.
                if (e.Message.Contains("Association forcably closed by HE by another thread"))
                    meterRequest.AssociationClosedForcably = true;
                else if (e.Message.Contains("Exception Response Received") || e.Message.Contains("Unknown Response Received"))
                    meterRequest.AssociationExpired = true;
                else
                {
                    // All other failures are recorded as a reading quality. These include
                    // block-number mismatches, invalid casts and First() on an empty buildBlocks
                    // list.
                    ReadingQuality readingQuality;
                    // The structure error is chosen when its error string appears anywhere in the
                    // message; otherwise a transfer error carrying the message text is recorded.
                    if (e.Message.Contains(Errors.METER_DATA_STRUCTURE_ERROR.errorString))
                        readingQuality = new ReadingQuality(Errors.METER_DATA_STRUCTURE_ERROR, SystemIdentifierCode.DALRETEC);
                    else
                        readingQuality = new ReadingQuality(Errors.DATA_TRANSFERING_ERROR, e.Message, SystemIdentifierCode.DALRETEC);
                    // Hands this request's readings and the chosen quality to the owning state.
                    state.readingsError(meterRequest.Readings, readingQuality);
                }
                // Null here always comes with failedToSendOrReceive set. The set and action
                // routines can also return null without throwing, and in that case the flag keeps
                // whatever value it had.
                return null;
            }
        }
        /// <summary>
        /// Sends only the first entry of buildBlocks, since a get request goes out as one APDU; any
        /// further entries are ignored. A plain reply is stored as it is. A datablock reply starts
        /// the next-block exchange, and the merged result is what gets stored and returned.
        /// </summary>
        async Task<APDU> Send_Get_Request_Normal_BlocksAsync(MeterRequest meterRequest)
        {
            List<Reading> readings = meterRequest.Readings;
            List<XDLMS_APDU> requestBlocks = meterRequest.buildBlocks;
            try
            {
                // First() throws on an empty list, and that exception reaches SendAsync's catch as
                // a transfer error.
                XDLMS_APDU request = requestBlocks.First();
                APDU packet = await meter.SendAndReceivePacketAsync(request);
                // Get_Response_With_List is accepted here along with the three normal forms, so a
                // with-list reply to a normal request passes straight through.
                switch (packet.tag)
                {
                    case TAG.Get_Response_Normal:
                    case TAG.Get_Response_Normal___Data:
                    case TAG.Get_Response_Normal___Data_Access_Result:
                    case TAG.Get_Response_With_List:
                        {
                            ResponseAssignment(meterRequest, packet, packet.tag); 
                            return packet;
                        }
                    // All three datablock variants use the same collection. The first packet must
                    // be castable to Get_Response_With_Datablock, or the helper throws.
                    case TAG.Get_Response_With_Datablock:
                    case TAG.Get_Response_With_DataBlock___raw_data:
                    case TAG.Get_Response_With_DataBlock___data_access_result:
                        {
                            // Returns the first packet followed by every later block in order, and
                            // throws if the meter twice answers a block request with the wrong
                            // number.
                            List<XDLMS_APDU> blocks = await GetBlocksRecursiveAsync(packet);
                            // The request tag tells the combiner which request form the blocks
                            // answer.
                            Get_Response_With_Datablock mergeBlocks = new Command.CommandReader().Combine_Get_Response_With_DataBlock(blocks, TAG.Get_Request_Normal);
                            // The stored tag is the first packet's datablock tag, not one taken
                            // from the merged object, so ResponseTag shows that the reply was
                            // assembled from blocks.
                            ResponseAssignment(meterRequest, mergeBlocks, packet.tag);
                            return mergeBlocks;
                        }
                    default:
                        // Any other reply tag ends the exchange with the shared mismatch message,
                        // which SendAsync records as a transfer error.
                        throw new Exception("Receiving Block doesn't match the requested Block");
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Same flow as the normal get routine, but only the with-list reply is accepted directly;
        /// a normal-form reply falls to the default branch and fails.
        /// </summary>
        async Task<APDU> Send_Get_Request_With_List_BlocksAsync(MeterRequest meterRequest)
        {
            List<Reading> readings = meterRequest.Readings;
            List<XDLMS_APDU> requestBlocks = meterRequest.buildBlocks;
            try
            {
                XDLMS_APDU request =requestBlocks.First();
                APDU packet = await meter.SendAndReceivePacketAsync(request);
                switch (packet.tag)
                {
                    case TAG.Get_Response_With_List:
                        {
                            ResponseAssignment(meterRequest, packet, packet.tag); 
                            return packet;
                        }
                    case TAG.Get_Response_With_Datablock:
                    case TAG.Get_Response_With_DataBlock___raw_data:
                    case TAG.Get_Response_With_DataBlock___data_access_result:
                        {
                            List<XDLMS_APDU> blocks = await GetBlocksRecursiveAsync(packet);
                            // Differs from the normal get path only in the request tag handed to
                            // the combiner.
                            Get_Response_With_Datablock mergeBlocks = new Command.CommandReader().Combine_Get_Response_With_DataBlock(blocks, TAG.Get_Request_With_List);
                            ResponseAssignment(meterRequest, mergeBlocks, packet.tag); 
                            return mergeBlocks;
                        }
                    default:
                        throw new Exception("Receiving Block doesn't match the requested Block");
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Chooses between one APDU and a pre-split block sequence by the number of entries in
        /// buildBlocks. With one entry it expects Set_Response_Normal. With several, it sends them
        /// in list order, checks each acknowledgement's block number and stops at the meter's
        /// last-datablock reply.
        /// </summary>
        async Task<APDU> Send_Set_Request_Normal_BlocksAsync(MeterRequest meterRequest)
        {
            List<Reading> readings = meterRequest.Readings;
            List<XDLMS_APDU> requestBlocks = meterRequest.buildBlocks;
            try
            {
                // An empty list takes the else branch, where the loop does nothing and the method
                // returns null without throwing.
                if (requestBlocks.Count() == 1)
                {
                    XDLMS_APDU request = requestBlocks.First();
                    APDU packet = await meter.SendAndReceivePacketAsync(request);
                    switch (packet.tag)
                    {
                        case TAG.Set_Response_Normal:
                            {
                                ResponseAssignment(meterRequest, packet, packet.tag); 
                                return packet;
                            }
                        default:
                            break;
                    }
                    // Reached only when the switch breaks, that is, for every tag other than
                    // Set_Response_Normal.
                    throw new Exception("Receiving Block doesn't match the requested Block");
                }
                else
                {
                    // Blocks go out one after another, and each reply is checked before the next
                    // block is sent, so a mismatch stops the sequence with the later blocks
                    // unsent.
                    foreach (XDLMS_APDU block in requestBlocks)
                    {
                        APDU packet = await meter.SendAndReceivePacketAsync(block);
                        // Block types other than the two tested below leave this at 0, so their
                        // acknowledgement must carry block number 0 to pass.
                        UInt32 sentBlockNo = 0;
                        // An exact type comparison, not an is-test, so a subclass of these request
                        // types counts as unnumbered.
                        if (block.GetType() == typeof(Set_Request_With_Datablock)) sentBlockNo = ((Set_Request_With_Datablock)block).dataBlockSa.block_number;
                        else if (block.GetType() == typeof(Set_Request_With_First_DataBlock)) sentBlockNo = ((Set_Request_With_First_DataBlock)block).dataBlockSa.block_number;
                        // Set block numbers are compared as sent, without the +1 used by the
                        // action routines: sending block 3 expects an acknowledgement numbered 3.
                        switch (packet.tag)
                        {
                            // An intermediate acknowledgement only validates the number and moves
                            // on to the next block; nothing is stored on the request yet.
                            case TAG.Set_Response_Datablock:
                                {
                                    UInt32 receivepacketNo = ((Set_Response_Datablock)packet).block_number;
                                    // A wrong number throws the same message as an unexpected tag,
                                    // so the two cases look identical in the recorded error.
                                    if (sentBlockNo != receivepacketNo) throw new Exception("Receiving Block doesn't match the requested Block");
                                    break;
                                }
                            case TAG.Set_Response_Last_Datablock:
                                {
                                    // The final acknowledgement must also carry the number of the
                                    // block just sent.
                                    UInt32 lastPacketNo = ((Set_Response_Last_DataBlock)packet).block_number;
                                    if (sentBlockNo != lastPacketNo) throw new Exception("Receiving Block doesn't match the requested Block");
                                    // Stored under Set_Response_Datablock rather than the
                                    // last-datablock tag the packet carries, so a finished
                                    // block-split set always reports that one tag.
                                    ResponseAssignment(meterRequest, packet, TAG.Set_Response_Datablock); 
                                    // Returning here ends the loop even if buildBlocks still holds
                                    // entries that were never sent.
                                    return packet;
                                }
                            default:
                                throw new Exception("Receiving Block doesn't match the requested Block");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
            // Reached when every block was acknowledged but no last-datablock reply came, or when
            // buildBlocks is empty.
            return null;
        }
        /// <summary>
        /// Mirrors the normal set routine for the with-list form. A single APDU must be answered by
        /// Set_Response_With_List. The first block read for numbering is the with-list
        /// first-datablock request, and the closing reply is the with-list last-datablock.
        /// </summary>
        async Task<APDU> Send_Set_Request_With_List_BlocksAsync(MeterRequest meterRequest)
        {
            List<Reading> readings = meterRequest.Readings;
            List<XDLMS_APDU> requestBlocks = meterRequest.buildBlocks;
            try
            {
                if (requestBlocks.Count() == 1)
                {
                    XDLMS_APDU request = requestBlocks.First();
                    APDU packet = await meter.SendAndReceivePacketAsync(request);
                    switch (packet.tag)
                    {
                        case TAG.Set_Response_With_List:
                            {
                                ResponseAssignment(meterRequest, packet, packet.tag); 
                                return packet;
                            }
                        default:
                            break;
                    }
                    throw new Exception("Receiving Block doesn't match the requested Block");
                }
                else
                {
                    foreach (XDLMS_APDU block in requestBlocks)
                    {
                        APDU packet = await meter.SendAndReceivePacketAsync(block);
                        UInt32 sentBlockNo = 0;
                        // As in the normal set path, other block types keep number 0, and the
                        // comparison uses the number exactly as sent.
                        if (block.GetType() == typeof(Set_Request_With_Datablock)) sentBlockNo = ((Set_Request_With_Datablock)block).dataBlockSa.block_number;
                        else if (block.GetType() == typeof(Set_Request_With_List_And_First_Datablock)) sentBlockNo = ((Set_Request_With_List_And_First_Datablock)block).dataBlockSa.block_number;
                        switch (packet.tag)
                        {
                            case TAG.Set_Response_Datablock:
                                {
                                    UInt32 receivepacketNo = ((Set_Response_Datablock)packet).block_number;
                                    if (sentBlockNo != receivepacketNo) throw new Exception("Receiving Block doesn't match the requested Block");
                                    break;
                                }
                            case TAG.Set_Response_Last_Datablock_With_List:
                                {
                                    UInt32 lastPacketNo = ((Set_Response_Last_Datablock_With_List)packet).block_number;
                                    if (sentBlockNo != lastPacketNo) throw new Exception("Receiving Block doesn't match the requested Block");
                                    // Stored under Set_Response_Datablock as in the normal set
                                    // path, so both set forms report the same tag after a block
                                    // transfer.
                                    ResponseAssignment(meterRequest, packet, TAG.Set_Response_Datablock);
                                    return packet;
                                }
                            default:
                                throw new Exception("Receiving Block doesn't match the requested Block");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
            return null;
        }
        /// <summary>
        /// Handles an action whose request may be pre-split and whose result may itself come back
        /// in blocks. A single-APDU request accepts either a normal action reply or a first result
        /// block; a first result block is followed by next-block requests and a merge. A
        /// multi-block request is sent entry by entry, and the exchange can end at any point with a
        /// plain or a block reply.
        /// </summary>
        async Task<APDU> Send_Action_Request_Normal_BlocksAsync(MeterRequest meterRequest)
        {
            List<Reading> readings = meterRequest.Readings;
            List<XDLMS_APDU> requestBlocks = meterRequest.buildBlocks;
            
                try
                {
                    // With an empty list the else branch runs no iterations, and the method
                    // returns null without an exception.
                    if (requestBlocks.Count() == 1)
                    {
                        XDLMS_APDU request = requestBlocks.First();
                        APDU packet = await meter.SendAndReceivePacketAsync(request);
                        switch (packet.tag)
                        {
                            case TAG.Action_Response_Normal:
                                {
                                    ResponseAssignment(meterRequest, packet, packet.tag); 
                                    return packet;
                                }
                            // The meter is returning the action result in blocks. The helper
                            // fetches the rest by sending each received block number back, and
                            // CommandReader joins the pieces.
                            case TAG.Action_Response_With_Pblock:
                                {
                                    List<XDLMS_APDU> blocks = await ActionBlocksRecursiveAsync(meter, packet);
                                    Action_Response_With_Pblock mergeBlocks = new Command.CommandReader().CombineActionResponseBlocks(blocks, TAG.Action_Request_Normal);
                                    ResponseAssignment(meterRequest, mergeBlocks, packet.tag); 
                                    return mergeBlocks;
                                }
                            default:
                                throw new Exception("Receiving Block doesn't match the requested Block");
                        }
                    }
                    else
                    {
                        foreach (XDLMS_APDU block in requestBlocks)
                        {
                            APDU packet = await meter.SendAndReceivePacketAsync(block);
                            // Request types not tested below keep 0, so their acknowledgement must
                            // be numbered 0.
                            UInt32 sentBlockNo = 0;
                            // Unlike the set routines, the expected acknowledgement is one more
                            // than the number sent: a first pblock numbered 1 must be answered by
                            // Action_Response_Next_Pblock numbered 2.
                            if (block.GetType() == typeof(Action_Request_With_Pblock)) sentBlockNo = ((Action_Request_With_Pblock)block).dataBlockSa.block_number + 1;
                            else if (block.GetType() == typeof(Action_Request_With_First_Pblock)) sentBlockNo = ((Action_Request_With_First_Pblock)block).dataBlockSa.block_number + 1;
                            else if (block.GetType() == typeof(Action_Request_With_List_And_First_Pblock)) sentBlockNo = ((Action_Request_With_List_And_First_Pblock)block).dataBlockSa.block_number + 1;
                            else if (block.GetType() == typeof(Action_Request_Next_Pblock)) sentBlockNo = ((Action_Request_Next_Pblock)block).block_number + 1;
                            // The reply decides what happens next. A next-pblock acknowledgement
                            // means the next entry is sent; a pblock or normal reply ends the
                            // exchange and returns.
                            switch (packet.tag)
                            {
                                case TAG.Action_Response_Next_Pblock:
                                    {
                                        UInt32 receivepacketNo = ((Action_Response_Next_Pblock)packet).block_number;
                                        if (sentBlockNo != receivepacketNo) throw new Exception("Receiving Block doesn't match the requested Block");
                                        break;
                                    }
                                case TAG.Action_Response_With_Pblock:
                                    {
                                        // The meter can start returning result blocks before every
                                        // request entry has gone out; the remaining entries are
                                        // then never sent.
                                        List<XDLMS_APDU> blocks = await ActionBlocksRecursiveAsync(meter, packet);
                                        // Merged with the normal action request tag, the same one
                                        // the single-APDU branch uses.
                                        Action_Response_With_Pblock mergeBlocks = new Command.CommandReader().CombineActionResponseBlocks(blocks, TAG.Action_Request_Normal);
                                        ResponseAssignment(meterRequest, mergeBlocks, packet.tag); 
                                        return mergeBlocks;
                                    }
                                case TAG.Action_Response_Normal:
                                    {
                                        // A plain normal reply also ends the loop, however many
                                        // entries are left.
                                        ResponseAssignment(meterRequest, packet, packet.tag); 
                                        return packet;
                                    }
                                default:
                                    throw new Exception("Receiving Block doesn't match the requested Block");
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    throw;
                }
            
            // Reached when every entry got a next-pblock acknowledgement and no final reply came,
            // or when buildBlocks is empty.
            return null;
        }
        /// <summary>
        /// Same structure as the normal action routine. Action_Response_With_List is the plain
        /// reply, and the with-list request tag is handed to the combiner when result blocks are
        /// merged.
        /// </summary>
        async Task<APDU> Send_Action_Request_With_List_BlocksAsync(MeterRequest meterRequest)
        {
            List<Reading> readings = meterRequest.Readings;
            List<XDLMS_APDU> requestBlocks = meterRequest.buildBlocks;
            try
            {
                if (requestBlocks.Count() == 1)
                {
                    XDLMS_APDU request = requestBlocks.First();
                    APDU packet = await meter.SendAndReceivePacketAsync(request);
                    switch (packet.tag)
                    {
                        case TAG.Action_Response_With_List:
                            {
                                ResponseAssignment(meterRequest, packet, packet.tag); 
                                return packet;
                            }
                        case TAG.Action_Response_With_Pblock:
                            {
                                List<XDLMS_APDU> blocks = await ActionBlocksRecursiveAsync(meter, packet);
                                Action_Response_With_Pblock mergeBlocks = new Command.CommandReader().CombineActionResponseBlocks(blocks, TAG.Action_Request_With_List);
                                ResponseAssignment(meterRequest, mergeBlocks, packet.tag);
                                return mergeBlocks;
                            }
                        default:
                            throw new Exception("Receiving Block doesn't match the requested Block");
                    }
                }
                else
                {
                    foreach (XDLMS_APDU block in requestBlocks)
                    {
                        APDU packet = await meter.SendAndReceivePacketAsync(block);
                        UInt32 sentBlockNo = 0;
                        // Same +1 rule as the normal action path: sending block n expects an
                        // acknowledgement numbered n + 1.
                        if (block.GetType() == typeof(Action_Request_With_Pblock)) sentBlockNo = ((Action_Request_With_Pblock)block).dataBlockSa.block_number + 1;
                        else if (block.GetType() == typeof(Action_Request_With_First_Pblock)) sentBlockNo = ((Action_Request_With_First_Pblock)block).dataBlockSa.block_number + 1;
                        else if (block.GetType() == typeof(Action_Request_With_List_And_First_Pblock)) sentBlockNo = ((Action_Request_With_List_And_First_Pblock)block).dataBlockSa.block_number + 1;
                        else if (block.GetType() == typeof(Action_Request_Next_Pblock)) sentBlockNo = ((Action_Request_Next_Pblock)block).block_number + 1;
                        switch (packet.tag)
                        {
                            case TAG.Action_Response_Next_Pblock:
                                {
                                    UInt32 receivepacketNo = ((Action_Response_Next_Pblock)packet).block_number;
                                    if (sentBlockNo != receivepacketNo) throw new Exception("Receiving Block doesn't match the requested Block");
                                    break;
                                }
                            case TAG.Action_Response_With_Pblock:
                                {
                                    List<XDLMS_APDU> blocks = await ActionBlocksRecursiveAsync(meter, packet);
                                    Action_Response_With_Pblock mergeBlocks = new Command.CommandReader().CombineActionResponseBlocks(blocks, TAG.Action_Request_With_List);
                                    ResponseAssignment(meterRequest, mergeBlocks, packet.tag); 
                                    return mergeBlocks;
                                }
                            // A with-list reply in the middle of the sequence ends it, just as the
                            // normal-form reply does in the other action routine.
                            case TAG.Action_Response_With_List:
                                {
                                    ResponseAssignment(meterRequest, packet, packet.tag); 
                                    return packet;
                                }
                            default:
                                throw new Exception("Receiving Block doesn't match the requested Block");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
            return null;
        }
        /// <summary>
        /// Collects the blocks with loops rather than recursion. It keeps the first datablock
        /// reply, then asks for each following block with Get_Request_Next until a reply is flagged
        /// last_block. The first reply's own block number is never read; it is taken to be block 1.
        /// Request k is expected to be answered by block k + 1.
        /// </summary>
        async Task<List<XDLMS_APDU>> GetBlocksRecursiveAsync(APDU previousReceivedPacket)
        {
            List<XDLMS_APDU> res = new List<XDLMS_APDU>();
            // The first reply goes into the result, so the combiner gets every block, including
            // the one that started the transfer.
            res.Add((XDLMS_APDU)previousReceivedPacket);
            Get_Response_With_Datablock previousBlock = (Get_Response_With_Datablock)previousReceivedPacket;
            // The invoke-id and priority of the first reply are reused for every next-block
            // request of this transfer.
            InvokeID_and_priority i = previousBlock.invokeID_and_priority;
            // A first reply already marked last needs no further traffic and is returned on its
            // own.
            if (previousBlock.result.last_block) return res;
            // The counter holds the number of the last block received, which starts at 1 because
            // the first reply is taken to be block 1.
            UInt32 blockNumber = 1;
            XDLMS_APDU nextPacket;
            do
            {
                // Post-increment: the first request carries 1 and the counter moves on to 2. For
                // example, request 1 should bring block 2; if that is not last, request 2 should
                // bring block 3, and so on.
                Get_Request_Next blockRequest = new Get_Request_Next(i, blockNumber++);
                // Counts mismatched replies for this one block number only; it starts again at 0
                // for each new block.
                int retryForBlockNumber = 0;
                bool isCorrectBlockNumber;
                do // in case receiving previous block next_ block number bug
                {
                    // A retry resends the same request object, so the block number asked for does
                    // not change. A reply that is not a Get_Response_With_Datablock throws an
                    // invalid cast on the next line.
                    nextPacket = (XDLMS_APDU)await meter.SendAndReceivePacketAsync(blockRequest);
                    // both sent and received blockNumber excludes increamental block number
                    isCorrectBlockNumber = ((Get_Response_With_Datablock)nextPacket).result.block_number == blockRequest.block_number + 1;
                    // With the loop condition below, each block number gets at most two attempts.
                    // A first mismatch raises the counter to 1 and resends; a second raises it to
                    // 2 and leaves the loop.
                    if (!isCorrectBlockNumber) retryForBlockNumber++;
                }
                while (!isCorrectBlockNumber && retryForBlockNumber < 2);
                // Only a reply with the expected number is kept. After two mismatches this throws,
                // and the entry point records it as a transfer error.
                if (isCorrectBlockNumber) res.Add(nextPacket);
                else throw new Exception("Block number problem");
            }
            while (!((Get_Response_With_Datablock)nextPacket).result.last_block);
            // The loop stopped on the last_block flag of the reply just accepted, so the final
            // list element is the final block.
            return res;
        }
        /// <summary>
        /// Collects action result blocks by real recursion. Each call holds one block; if that
        /// block is not the last, it asks for the next one by sending back its block number, then
        /// recurses on the reply. Unlike the get collector it checks no block numbers and never
        /// retries. There is one call for every block before the last.
        /// </summary>
        static async Task<List<XDLMS_APDU>> ActionBlocksRecursiveAsync(DlmsCosemMeter meter, APDU previousReceivedPacket)
        {
            List<XDLMS_APDU> res = new List<XDLMS_APDU>();
            // The block handed in is added first. A nested call therefore adds the block its
            // caller fetched, and no block is added twice.
            res.Add((XDLMS_APDU)previousReceivedPacket);
            Action_Response_With_Pblock previousBlock = (Action_Response_With_Pblock)previousReceivedPacket;
            // Returns just this block when it is already the last one.
            if (previousBlock.pblock.last_block) return res;
            // The next request carries the number of the block just received, with the invoke-id
            // and priority copied from it.
            Action_Request_Next_Pblock blockRequest = new Action_Request_Next_Pblock(previousBlock.invokeID_and_priority, previousBlock.pblock.block_number);
            // A reply that is not an Action_Response_With_Pblock throws an invalid cast on the
            // next line, which the entry point records as a transfer error.
            XDLMS_APDU nextPacket = (XDLMS_APDU)await meter.SendAndReceivePacketAsync(blockRequest);
            // With three blocks, for example: the call on block 1 fetches block 2, which is not
            // last, so it recurses. The nested call adds 2, fetches 3, sees that it is last and
            // adds it; the outer list ends as 1, 2, 3.
            if (!((Action_Response_With_Pblock)nextPacket).pblock.last_block) res.AddRange(await ActionBlocksRecursiveAsync(meter, nextPacket));
            else res.Add(nextPacket);
            return res;
        }
        /// <summary>
        /// Writes the reply and a tag onto the request. Callers pass the packet's own tag, the
        /// first packet's tag for merged replies, or Set_Response_Datablock for finished set
        /// transfers. The cast to XDLMS_APDU throws for any other APDU type, and that exception
        /// reaches the entry point's catch.
        /// </summary>
        static void ResponseAssignment(MeterRequest meterRequest, APDU response, TAG responseTag)
        {
            meterRequest.Response = (XDLMS_APDU)response;
            meterRequest.ResponseTag = responseTag;
            if(response == null) { }

        }
        #region// Synchronoues
        /// <summary>
        /// Blocking counterpart of SendAsync, with the same dispatch and the same catch, so
        /// failures are recorded on meterRequest and its readings in the same way and null is
        /// returned. It calls the synchronous helpers, which use the meter's SendAndReceivePacket
        /// instead of the awaited version.
        /// </summary>
        public  APDU Send(MeterRequest meterRequest)
        {
            try
            {
                switch (meterRequest.RequestTag)
                {
                    case TAG.Get_Request_Normal:
                        return  Send_Get_Request_Normal_Blocks(meterRequest);
                    case TAG.Get_Request_With_List:
                        return  Send_Get_Request_With_List_Blocks(meterRequest);
                    case TAG.Set_Request_Normal:
                        return  Send_Set_Request_Normal_Blocks(meterRequest);
                    case TAG.Set_Request_With_List:
                        return  Send_Set_Request_With_List_Blocks(meterRequest);
                    case TAG.Action_Request_Normal:
                        return  Send_Action_Request_Normal_Blocks(meterRequest);
                    case TAG.Action_Request_With_List:
                        return  Send_Action_Request_With_List_Blocks(meterRequest);
                    default:
                        throw new Exception("RequestTag is Unknown ");
                }
            }
            catch (Exception e)
            {
                // Same classification as in SendAsync, so a message test changed in only one of
                // the two places would make the paths record the same failure differently.
                meterRequest.failedToSendOrReceive = true;
                if (e.Message.Contains("Association forcably closed by HE by another thread"))
                    meterRequest.AssociationClosedForcably = true;
                else if (e.Message.Contains("Exception Response Received") || e.Message.Contains("Unknown Response Received"))
                    meterRequest.AssociationExpired = true;
                else
                {
                    ReadingQuality readingQuality;
                    if (e.Message.Contains(Errors.METER_DATA_STRUCTURE_ERROR.errorString))
                        readingQuality = new ReadingQuality(Errors.METER_DATA_STRUCTURE_ERROR, SystemIdentifierCode.DALRETEC);
                    else
                        readingQuality = new ReadingQuality(Errors.DATA_TRANSFERING_ERROR, e.Message, SystemIdentifierCode.DALRETEC);
                    // Hands the readings and the chosen quality to the owning state, as in the
                    // async path.
                    state.readingsError(meterRequest.Readings, readingQuality);
                }
                return null;
            }
        }
        /// <summary>
        /// Synchronous copy of the normal get routine. It sends the first block only, stores plain
        /// replies as they are, and collects and merges datablock replies with GetBlocksRecursive.
        /// </summary>
        APDU Send_Get_Request_Normal_Blocks(MeterRequest meterRequest)
        {
            List<Reading> readings = meterRequest.Readings;
            List<XDLMS_APDU> requestBlocks = meterRequest.buildBlocks;
            try
            {
                XDLMS_APDU request = requestBlocks.First();
                // Blocks the calling thread for the whole exchange with the meter.
                APDU packet =  meter.SendAndReceivePacket(request);
                switch (packet.tag)
                {
                    case TAG.Get_Response_Normal:
                    case TAG.Get_Response_Normal___Data:
                    case TAG.Get_Response_Normal___Data_Access_Result:
                    case TAG.Get_Response_With_List:
                        {
                            ResponseAssignment(meterRequest, packet, packet.tag); return packet;
                        }
                    case TAG.Get_Response_With_Datablock:
                    case TAG.Get_Response_With_DataBlock___raw_data:
                    case TAG.Get_Response_With_DataBlock___data_access_result:
                        {
                            // Each next-block request waits for its reply before the next one is
                            // sent.
                            List<XDLMS_APDU> blocks =  GetBlocksRecursive(packet);
                            Get_Response_With_Datablock mergeBlocks = new Command.CommandReader().Combine_Get_Response_With_DataBlock(blocks, TAG.Get_Request_Normal);
                            ResponseAssignment(meterRequest, mergeBlocks, packet.tag);
                            return mergeBlocks;
                        }
                    default:
                        throw new Exception("Receiving Block doesn't match the requested Block");
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Synchronous copy of the with-list get routine; a normal-form reply is rejected by the
        /// default branch.
        /// </summary>
        APDU Send_Get_Request_With_List_Blocks(MeterRequest meterRequest)
        {
            List<Reading> readings = meterRequest.Readings;
            List<XDLMS_APDU> requestBlocks = meterRequest.buildBlocks;
            try
            {
                XDLMS_APDU request = requestBlocks.First();
                APDU packet =  meter.SendAndReceivePacket(request);
                switch (packet.tag)
                {
                    case TAG.Get_Response_With_List:
                        {
                            ResponseAssignment(meterRequest, packet, packet.tag); return packet;
                        }
                    case TAG.Get_Response_With_Datablock:
                    case TAG.Get_Response_With_DataBlock___raw_data:
                    case TAG.Get_Response_With_DataBlock___data_access_result:
                        {
                            List<XDLMS_APDU> blocks =  GetBlocksRecursive(packet);
                            Get_Response_With_Datablock mergeBlocks = new Command.CommandReader().Combine_Get_Response_With_DataBlock(blocks, TAG.Get_Request_With_List);
                            ResponseAssignment(meterRequest, mergeBlocks, packet.tag); 
                            return mergeBlocks;
                        }
                    default:
                        throw new Exception("Receiving Block doesn't match the requested Block");
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Synchronous copy of the normal set routine. It splits single and multiple blocks by the
        /// count of buildBlocks and checks block numbers as sent.
        /// </summary>
        APDU Send_Set_Request_Normal_Blocks(MeterRequest meterRequest)
        {
            List<Reading> readings = meterRequest.Readings;
            List<XDLMS_APDU> requestBlocks = meterRequest.buildBlocks;
            try
            {
                if (requestBlocks.Count() == 1)
                {
                    XDLMS_APDU request = requestBlocks.First();
                    APDU packet =  meter.SendAndReceivePacket(request);
                    switch (packet.tag)
                    {
                        case TAG.Set_Response_Normal:
                            {
                                ResponseAssignment(meterRequest, packet, packet.tag); return packet;
                            }
                        default:
                            break;
                    }
                    throw new Exception("Receiving Block doesn't match the requested Block");
                }
                else
                {
                    foreach (XDLMS_APDU block in requestBlocks)
                    {
                        APDU packet =  meter.SendAndReceivePacket(block);
                        UInt32 sentBlockNo = 0;
                        // Numbers are compared as sent, so block 2 must be acknowledged with 2;
                        // other block types count as 0.
                        if (block.GetType() == typeof(Set_Request_With_Datablock)) sentBlockNo = ((Set_Request_With_Datablock)block).dataBlockSa.block_number;
                        else if (block.GetType() == typeof(Set_Request_With_First_DataBlock)) sentBlockNo = ((Set_Request_With_First_DataBlock)block).dataBlockSa.block_number;
                        switch (packet.tag)
                        {
                            case TAG.Set_Response_Datablock:
                                {
                                    UInt32 receivepacketNo = ((Set_Response_Datablock)packet).block_number;
                                    if (sentBlockNo != receivepacketNo) throw new Exception("Receiving Block doesn't match the requested Block");
                                    break;
                                }
                            case TAG.Set_Response_Last_Datablock:
                                {
                                    UInt32 lastPacketNo = ((Set_Response_Last_DataBlock)packet).block_number;
                                    if (sentBlockNo != lastPacketNo) throw new Exception("Receiving Block doesn't match the requested Block");
                                    // Stored under Set_Response_Datablock, as in the async
                                    // version.
                                    ResponseAssignment(meterRequest, packet, TAG.Set_Response_Datablock); return packet;
                                }
                            default:
                                throw new Exception("Receiving Block doesn't match the requested Block");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
            // Reached on an empty list, or when no last-datablock reply arrived.
            return null;
        }
        /// <summary>
        /// Synchronous copy of the with-list set routine.
        /// </summary>
        APDU Send_Set_Request_With_List_Blocks(MeterRequest meterRequest)
        {
            List<Reading> readings = meterRequest.Readings;
            List<XDLMS_APDU> requestBlocks = meterRequest.buildBlocks;
            try
            {
                if (requestBlocks.Count() == 1)
                {
                    XDLMS_APDU request = requestBlocks.First();
                    APDU packet =  meter.SendAndReceivePacket(request);
                    switch (packet.tag)
                    {
                        case TAG.Set_Response_With_List:
                            {
                                ResponseAssignment(meterRequest, packet, packet.tag); return packet;
                            }
                        default:
                            break;
                    }
                    throw new Exception("Receiving Block doesn't match the requested Block");
                }
                else
                {
                    foreach (XDLMS_APDU block in requestBlocks)
                    {
                        APDU packet =  meter.SendAndReceivePacket(block);
                        UInt32 sentBlockNo = 0;
                        if (block.GetType() == typeof(Set_Request_With_Datablock)) sentBlockNo = ((Set_Request_With_Datablock)block).dataBlockSa.block_number;
                        else if (block.GetType() == typeof(Set_Request_With_List_And_First_Datablock)) sentBlockNo = ((Set_Request_With_List_And_First_Datablock)block).dataBlockSa.block_number;
                        switch (packet.tag)
                        {
                            case TAG.Set_Response_Datablock:
                                {
                                    UInt32 receivepacketNo = ((Set_Response_Datablock)packet).block_number;
                                    if (sentBlockNo != receivepacketNo) throw new Exception("Receiving Block doesn't match the requested Block");
                                    break;
                                }
                            case TAG.Set_Response_Last_Datablock_With_List:
                                {
                                    UInt32 lastPacketNo = ((Set_Response_Last_Datablock_With_List)packet).block_number;
                                    if (sentBlockNo != lastPacketNo) throw new Exception("Receiving Block doesn't match the requested Block");
                                    ResponseAssignment(meterRequest, packet, TAG.Set_Response_Datablock);
                                    return packet;
                                }
                            default:
                                throw new Exception("Receiving Block doesn't match the requested Block");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
            return null;
        }
        /// <summary>
        /// Synchronous copy of the normal action routine. It keeps the +1 expectation on
        /// acknowledged request blocks, and result blocks may begin in the middle of the sequence.
        /// </summary>
        APDU Send_Action_Request_Normal_Blocks(MeterRequest meterRequest)
        {
            List<Reading> readings = meterRequest.Readings;
            List<XDLMS_APDU> requestBlocks = meterRequest.buildBlocks;
            
                try
                {
                    if (requestBlocks.Count() == 1)
                    {
                        XDLMS_APDU request = requestBlocks.First();
                        APDU packet =  meter.SendAndReceivePacket(request);
                        switch (packet.tag)
                        {
                            case TAG.Action_Response_Normal:
                                {
                                    ResponseAssignment(meterRequest, packet, packet.tag); return packet;
                                }
                            case TAG.Action_Response_With_Pblock:
                                {
                                    List<XDLMS_APDU> blocks =  ActionBlocksRecursive(meter, packet);
                                    Action_Response_With_Pblock mergeBlocks = new Command.CommandReader().CombineActionResponseBlocks(blocks, TAG.Action_Request_Normal);
                                    ResponseAssignment(meterRequest, mergeBlocks, packet.tag);
                                    return mergeBlocks;
                                }
                            default:
                                throw new Exception("Receiving Block doesn't match the requested Block");
                        }
                    }
                    else
                    {
                        foreach (XDLMS_APDU block in requestBlocks)
                        {
                            APDU packet =  meter.SendAndReceivePacket(block);
                            UInt32 sentBlockNo = 0;
                            // Sending block n expects Action_Response_Next_Pblock numbered n + 1;
                            // for example, block 4 expects 5.
                            if (block.GetType() == typeof(Action_Request_With_Pblock)) sentBlockNo = ((Action_Request_With_Pblock)block).dataBlockSa.block_number + 1;
                            else if (block.GetType() == typeof(Action_Request_With_First_Pblock)) sentBlockNo = ((Action_Request_With_First_Pblock)block).dataBlockSa.block_number + 1;
                            else if (block.GetType() == typeof(Action_Request_With_List_And_First_Pblock)) sentBlockNo = ((Action_Request_With_List_And_First_Pblock)block).dataBlockSa.block_number + 1;
                            else if (block.GetType() == typeof(Action_Request_Next_Pblock)) sentBlockNo = ((Action_Request_Next_Pblock)block).block_number + 1;
                            switch (packet.tag)
                            {
                                case TAG.Action_Response_Next_Pblock:
                                    {
                                        UInt32 receivepacketNo = ((Action_Response_Next_Pblock)packet).block_number;
                                        if (sentBlockNo != receivepacketNo) throw new Exception("Receiving Block doesn't match the requested Block");
                                        break;
                                    }
                                case TAG.Action_Response_With_Pblock:
                                    {
                                        // Result blocks ending the sequence are fetched and merged
                                        // here; any request entries still unsent are dropped.
                                        List<XDLMS_APDU> blocks =  ActionBlocksRecursive(meter, packet);
                                        Action_Response_With_Pblock mergeBlocks = new Command.CommandReader().CombineActionResponseBlocks(blocks, TAG.Action_Request_Normal);
                                        ResponseAssignment(meterRequest, mergeBlocks, packet.tag); return mergeBlocks;
                                    }
                                case TAG.Action_Response_Normal:
                                    {
                                        ResponseAssignment(meterRequest, packet, packet.tag); return packet;
                                    }
                                default:
                                    throw new Exception("Receiving Block doesn't match the requested Block");
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    throw;
                }
            
            return null;
        }
        /// <summary>
        /// Synchronous copy of the with-list action routine.
        /// </summary>
        APDU Send_Action_Request_With_List_Blocks(MeterRequest meterRequest)
        {
            List<Reading> readings = meterRequest.Readings;
            List<XDLMS_APDU> requestBlocks = meterRequest.buildBlocks;
            try
            {
                if (requestBlocks.Count() == 1)
                {
                    XDLMS_APDU request = requestBlocks.First();
                    APDU packet =  meter.SendAndReceivePacket(request);
                    switch (packet.tag)
                    {
                        case TAG.Action_Response_With_List:
                            {
                                ResponseAssignment(meterRequest, packet, packet.tag); return packet;
                            }
                        case TAG.Action_Response_With_Pblock:
                            {
                                List<XDLMS_APDU> blocks =  ActionBlocksRecursive(meter, packet);
                                Action_Response_With_Pblock mergeBlocks = new Command.CommandReader().CombineActionResponseBlocks(blocks, TAG.Action_Request_With_List);
                                ResponseAssignment(meterRequest, mergeBlocks, packet.tag);
                                return mergeBlocks;
                            }
                        default:
                            throw new Exception("Receiving Block doesn't match the requested Block");
                    }
                }
                else
                {
                    foreach (XDLMS_APDU block in requestBlocks)
                    {
                        APDU packet =  meter.SendAndReceivePacket(block);
                        UInt32 sentBlockNo = 0;
                        if (block.GetType() == typeof(Action_Request_With_Pblock)) sentBlockNo = ((Action_Request_With_Pblock)block).dataBlockSa.block_number + 1;
                        else if (block.GetType() == typeof(Action_Request_With_First_Pblock)) sentBlockNo = ((Action_Request_With_First_Pblock)block).dataBlockSa.block_number + 1;
                        else if (block.GetType() == typeof(Action_Request_With_List_And_First_Pblock)) sentBlockNo = ((Action_Request_With_List_And_First_Pblock)block).dataBlockSa.block_number + 1;
                        else if (block.GetType() == typeof(Action_Request_Next_Pblock)) sentBlockNo = ((Action_Request_Next_Pblock)block).block_number + 1;
                        switch (packet.tag)
                        {
                            case TAG.Action_Response_Next_Pblock:
                                {
                                    UInt32 receivepacketNo = ((Action_Response_Next_Pblock)packet).block_number;
                                    if (sentBlockNo != receivepacketNo) throw new Exception("Receiving Block doesn't match the requested Block");
                                    break;
                                }
                            case TAG.Action_Response_With_Pblock:
                                {
                                    List<XDLMS_APDU> blocks =  ActionBlocksRecursive(meter, packet);
                                    Action_Response_With_Pblock mergeBlocks = new Command.CommandReader().CombineActionResponseBlocks(blocks, TAG.Action_Request_With_List);
                                    ResponseAssignment(meterRequest, mergeBlocks, packet.tag); return mergeBlocks;
                                }
                            case TAG.Action_Response_With_List:
                                {
                                    ResponseAssignment(meterRequest, packet, packet.tag); return packet;
                                }
                            default:
                                throw new Exception("Receiving Block doesn't match the requested Block");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
            return null;
        }
        /// <summary>
        /// Blocking version of GetBlocksRecursiveAsync with the same numbering: request k must be
        /// answered by block k + 1, and each block gets two attempts before it throws.
        /// </summary>
        List<XDLMS_APDU> GetBlocksRecursive(APDU previousReceivedPacket)
        {
            List<XDLMS_APDU> res = new List<XDLMS_APDU>();
            res.Add((XDLMS_APDU)previousReceivedPacket);
            Get_Response_With_Datablock previousBlock = (Get_Response_With_Datablock)previousReceivedPacket;
            InvokeID_and_priority i = previousBlock.invokeID_and_priority;
            if (previousBlock.result.last_block) return res;
            UInt32 blockNumber = 1;
            XDLMS_APDU nextPacket;
            do
            {
                Get_Request_Next blockRequest = new Get_Request_Next(i, blockNumber++);
                int retryForBlockNumber = 0;
                bool isCorrectBlockNumber;
                // The same request is sent at most once more when the reply's block number is off.
                do // in case receiving previous block next_ block number bug
                {
                    nextPacket =  (XDLMS_APDU)meter.SendAndReceivePacket(blockRequest);
                    // both sent and received blockNumber excludes increamental block number
                    isCorrectBlockNumber = ((Get_Response_With_Datablock)nextPacket).result.block_number == blockRequest.block_number + 1;
                    if (!isCorrectBlockNumber) retryForBlockNumber++;
                }
                while (!isCorrectBlockNumber && retryForBlockNumber < 2);
                if (isCorrectBlockNumber) res.Add(nextPacket);
                else throw new Exception("Block number problem");
            }
            while (!((Get_Response_With_Datablock)nextPacket).result.last_block);
            return res;
        }
        /// <summary>
        /// Blocking version of ActionBlocksRecursiveAsync: recursion with one call per non-final
        /// block, no block-number checks and no retries.
        /// </summary>
        static List<XDLMS_APDU> ActionBlocksRecursive(DlmsCosemMeter meter, APDU previousReceivedPacket)
        {
            List<XDLMS_APDU> res = new List<XDLMS_APDU>();
            res.Add((XDLMS_APDU)previousReceivedPacket);
            Action_Response_With_Pblock previousBlock = (Action_Response_With_Pblock)previousReceivedPacket;
            if (previousBlock.pblock.last_block) return res;
            Action_Request_Next_Pblock blockRequest = new Action_Request_Next_Pblock(previousBlock.invokeID_and_priority, previousBlock.pblock.block_number);
            XDLMS_APDU nextPacket =  (XDLMS_APDU)meter.SendAndReceivePacket(blockRequest);
            // A non-final reply leads to recursion, and the nested call adds that reply itself;
            // only a final reply is added here.
            if (!((Action_Response_With_Pblock)nextPacket).pblock.last_block) res.AddRange( ActionBlocksRecursive(meter, nextPacket));
            else res.Add(nextPacket);
            return res;

        }
        #endregion
    }
}
