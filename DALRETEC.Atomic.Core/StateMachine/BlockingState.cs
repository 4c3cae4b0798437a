/*
 * Splits each built meter request into the APDUs that will be sent and picks the next state from
 * the result. getBlocksAndNextState walks every request in the state machine, and newGetBlocks
 * either stores the whole request or a chain of data blocks in its buildBlocks, or marks it
 * FailedToBuild. The combined outcome chooses between rebuilding, general block transfer (GBT)
 * sending and normal sending. A request larger than the meter's maximum receive PDU size is left
 * whole when GBT is negotiated, and otherwise Set and Action requests are cut into first-block and
 * following-block APDUs by the FillList methods.
 */
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren;
using DALRETEC.Atomic.Core.HeadEndModels;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Core.StateMachine;
using DALRETEC.Atomic.Core.StateMachine.ChildrenHeMeterReadingState;
using Hes.Models;
using ParsersAndDecoders;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
namespace DALRETEC.Atomic.Core.StateMachine
{
    /// <summary>
    /// State entered after the requests are built; it reads the meter's negotiated conformance and
    /// maximum receive size and sets nextState from the blocking result.
    /// </summary>
    internal class BlockingState : DlmsStateFoundMeter
    {
        public override string STATE_TAG => nameof(BlockingState);
        public BlockingState(DlmsStateMachine hemeterReadings, DlmsCosemMeter meterParent) : base(hemeterReadings, meterParent)
        {
        }
        protected override async Task stateProcessAsync()
        {
            // GBT counts as usable only when the bit is set both in the proposed conformance and
            // in the conformance the meter negotiated in its AARE; the non-short-circuit &
            // evaluates both sides.
            var gbtEnabled = (CosemApdus.AcseApduChildren.Conformance.ProposedConformance.general_block_transfer
            & meterParent.Aare.UserInformation.InitiateResponse.NegotiatedConformance.general_block_transfer);

            nextState = getBlocksAndNextState(hemeterReadings, meterParent.ServerMaxReceivePduSize, meterParent, gbtEnabled);
        }

        /// <summary>
        /// Mutates each MeterRequest in place and returns the state to move to. A failed request
        /// outranks GBT: if any request is FailedToBuild the result is RebuildAndReblockState even
        /// when others need GBT. For example, three requests where only the second is oversized
        /// give SendingGbtState with GBT on; with GBT off and that request being a Get, they give
        /// RebuildAndReblockState.
        /// </summary>
        public static DlmsStateFoundMeter getBlocksAndNextState(DlmsStateMachine hemeterReadings, int maxReceivingServer, DlmsCosemMeter meter, bool gbtEnabled = true)
        {
            var nextState = default(DlmsStateFoundMeter);
            var gotoGBT = false;
            var in_gbt = false;
            foreach (var req in hemeterReadings.meterRequests)
            {
                // The returned block list is ignored here; the outcome lives in the request's
                // buildBlocks and FailedToBuild.
                newGetBlocks(req, gbtEnabled, maxReceivingServer, out in_gbt, meter);
                // The out value reflects only the current request, so it is ORed in; one oversized
                // request is enough to send the whole batch through the GBT state.
                gotoGBT |= in_gbt;
            }
            // After the loop in_gbt holds only the last request's flag, so it is overwritten with
            // the combined flag before it is tested.
            in_gbt = gotoGBT;

            // Exists looks at every request, so a single failure anywhere in the list decides the
            // next state for the whole batch.
            if (hemeterReadings.meterRequests.Exists(req => req.FailedToBuild))
                nextState = new RebuildAndReblockState(hemeterReadings, meter, gbtEnabled);
            else
            {
                if (in_gbt)
                    nextState = new SendingGbtState(hemeterReadings, meter);
                else
                    nextState = new SendingState(hemeterReadings, meter);
            }
            return nextState;
        }

        /// <summary>
        /// Fills meterRequest.buildBlocks by request tag and reports through goToGbtState whether
        /// the request must go out by GBT. A request that fits in maxReceivingServer bytes becomes
        /// a one-element list; an oversized one stays whole when GBT is enabled, and without GBT a
        /// Get is marked FailedToBuild while a Set or Action is split. Any exception while
        /// measuring or splitting marks FailedToBuild instead of propagating. For a tag outside the
        /// five handled, nothing changes and the existing buildBlocks is returned.
        /// </summary>
        public static List<XDLMS_APDU> newGetBlocks(MeterRequest meterRequest, bool gbtEnabled, int maxReceivingServer, out bool goToGbtState, DlmsCosemMeter meter)
        {
            // The out parameter must be assigned on every path; it stays false unless an oversized
            // request is routed to GBT.
            goToGbtState = false;
            switch (meterRequest.Request.tag)
            {
                case TAG.Get_Request_Normal:
                case TAG.Get_Request_With_List:
                    {
                        try
                        {
                            // Get requests are not split into blocks in this method, so without
                            // GBT an oversized Get can only be marked as failed.
                            if (!isSizeOkForReceivingServer(new List<XDLMS_APDU> { meterRequest.Request }, maxReceivingServer))
                            {
                                if (gbtEnabled)
                                {
                                    goToGbtState = true;
                                    meterRequest.buildBlocks = new List<XDLMS_APDU> { meterRequest.Request };
                                }
                                else
                                    meterRequest.FailedToBuild = true;
                            }
                            else
                                meterRequest.buildBlocks = new List<XDLMS_APDU> { meterRequest.Request };
                        }
                        catch (Exception e)
                        {
                            // An exception, for example from serializing the request for the size
                            // test, marks it failed so getBlocksAndNextState routes to rebuilding.
                            meterRequest.FailedToBuild = true;
                            break;
                        }
                        break;
                    }

                case TAG.Set_Request_Normal:
                    {
                        try
                        {
                            // Same size test as for Get, but without GBT the request is cut into
                            // data blocks sized for the meter.
                            if (!isSizeOkForReceivingServer(new List<XDLMS_APDU> { meterRequest.Request }, maxReceivingServer))
                            {
                                if (gbtEnabled)
                                {
                                    goToGbtState = true;
                                    meterRequest.buildBlocks = new List<XDLMS_APDU> { meterRequest.Request };
                                }
                                else
                                    meterRequest.buildBlocks = FillListOfNormalBlocks(meterRequest.Request as Set_Request_Normal, maxReceivingServer, meter);
                            }
                            else
                                meterRequest.buildBlocks = new List<XDLMS_APDU> { meterRequest.Request };
                        }
                        catch (Exception e)
                        {
                            // Also catches failures from the splitter, such as GetRange throwing
                            // when the computed first payload is longer than the data, or a null
                            // from the as cast if Request is of another type.
                            meterRequest.FailedToBuild = true;
                            break;
                        }
                        break;
                    }

                case TAG.Set_Request_With_List:
                    try
                    {
                        // The as cast selects the Set_Request_With_List overload of
                        // FillListOfListBlocks at compile time.
                        if (!isSizeOkForReceivingServer(new List<XDLMS_APDU> { meterRequest.Request }, maxReceivingServer))
                        {
                            if (gbtEnabled)
                            {
                                goToGbtState = true;
                                meterRequest.buildBlocks = new List<XDLMS_APDU> { meterRequest.Request };
                            }
                            else
                                meterRequest.buildBlocks = FillListOfListBlocks(meterRequest.Request as Set_Request_With_List, maxReceivingServer, meter);
                        }
                        else
                            meterRequest.buildBlocks = new List<XDLMS_APDU> { meterRequest.Request };
                    }
                    catch (Exception e)
                    {
                        meterRequest.FailedToBuild = true;
                        break;
                    }
                    break;

                case TAG.Action_Request_Normal:
                    {
                        try
                        {
                            // The Action path mirrors Set, using the Action overload that emits
                            // pblock APDUs.
                            if (!isSizeOkForReceivingServer(new List<XDLMS_APDU> { meterRequest.Request }, maxReceivingServer))
                            {
                                if (gbtEnabled)
                                {
                                    goToGbtState = true;
                                    meterRequest.buildBlocks = new List<XDLMS_APDU> { meterRequest.Request };
                                }
                                else
                                    meterRequest.buildBlocks = FillListOfNormalBlocks(meterRequest.Request as Action_Request_Normal, maxReceivingServer, meter);
                            }
                            else
                                meterRequest.buildBlocks = new List<XDLMS_APDU> { meterRequest.Request };
                        }
                        catch (Exception e)
                        {
                            meterRequest.FailedToBuild = true;
                            break;
                        }
                        break;
                    }

                case TAG.Action_Request_With_List:
                    try
                    {
                        // As for Set_Request_With_List, the as cast selects the Action list
                        // overload.
                        if (!isSizeOkForReceivingServer(new List<XDLMS_APDU> { meterRequest.Request }, maxReceivingServer))
                        {
                            if (gbtEnabled)
                            {
                                goToGbtState = true;
                                meterRequest.buildBlocks = new List<XDLMS_APDU> { meterRequest.Request };
                            }
                            else                            
                                meterRequest.buildBlocks = FillListOfListBlocks(meterRequest.Request as Action_Request_With_List, maxReceivingServer, meter);
                        }
                        else
                            meterRequest.buildBlocks = new List<XDLMS_APDU> { meterRequest.Request };
                    }
                    catch (Exception e)
                    {
                        meterRequest.FailedToBuild = true;
                        break;
                    }
                    break;
            }

            // Returns whatever buildBlocks now holds; after a caught failure this is the value it
            // had before the call.
            return meterRequest.buildBlocks;
        }


        /// <summary>
        /// Returns the request itself when its serialized length is at most size bytes, otherwise
        /// the split blocks from GetAllBlocks. Unlike newGetBlocks it has no GBT path, lets
        /// exceptions propagate and throws when no block was produced.
        /// </summary>
        public static List<XDLMS_APDU> GetBlocks(MeterRequest meterReuqest, int size, DlmsCosemMeter meter)
        {
            var req_size = (uint)size;
            var blockList = new List<XDLMS_APDU>();
            if (meterReuqest.Request.toByteList().Count() <= req_size)
            {
                blockList.Add(meterReuqest.Request);
            }
            else
            {
                blockList.AddRange(GetAllBlocks(meterReuqest, size, meter));
            }
            if (blockList.Count is 0)
            {
                throw new Exception("no blocks is made for the request");
            }
            return blockList;
        }

        /// <summary>
        /// True when every block serializes to at most size bytes; an empty list gives true, and
        /// measuring stops at the first block that is too large.
        /// </summary>
        public static bool isSizeOkForReceivingServer(List<XDLMS_APDU> blocks, int size)
        {
            if (blocks.Any(xdlms => xdlms.toByteList().Count > size))
                return false;
            else
                return true;
        }

        /// <summary>
        /// Dispatches an oversized request to the matching splitter by tag. Get requests throw
        /// because they are not split, and an unhandled tag returns null.
        /// </summary>
        static List<XDLMS_APDU> GetAllBlocks(MeterRequest meterReuqest, int size, DlmsCosemMeter meter)
        {
            switch (meterReuqest.Request.tag)
            {
                case TAG.Get_Request_Normal:
                case TAG.Get_Request_With_List:
                    throw new Exception("Max receiving block size Of the Meter is less than the Headend request");
                case TAG.Set_Request_Normal:
                    return FillListOfNormalBlocks(meterReuqest.Request as Set_Request_Normal, size, meter);
                case TAG.Set_Request_With_List:
                    return FillListOfListBlocks(meterReuqest.Request as Set_Request_With_List, size, meter);
                case TAG.Action_Request_Normal:
                    return FillListOfNormalBlocks(meterReuqest.Request as Action_Request_Normal, size, meter);
                case TAG.Action_Request_With_List:
                    return FillListOfListBlocks(meterReuqest.Request as Action_Request_With_List, size, meter);
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Cuts a Set_Request_Normal's data into a first-block APDU carrying the attribute
        /// descriptor, then plain data-block APDUs. Block numbers start at 1; only the final block
        /// carries the byte from getLastBlockByte, the others 0. Example: 1000 data bytes, first
        /// payload 200, later payload 300: 800 remain, 800 / 300 = 2 remainder 200, so 3 more
        /// blocks numbered 2, 3 and 4 with 300, 300 and 200 bytes, four APDUs in all.
        /// </summary>
        static List<XDLMS_APDU> FillListOfNormalBlocks(Set_Request_Normal normalRequest, int size, DlmsCosemMeter meter)
        {
            var retList = new List<XDLMS_APDU>();
            var byteList = TlvAxdr.TLV_toDATA(normalRequest.tlv);
            // The first block's room depends on the header it repeats (invoke id, descriptor and
            // optional selectors) as well as the size limit, so it is computed apart from the
            // later blocks.
            var firstPayloadSize = Set_Request_With_First_DataBlock.sizeOfPayLoad(normalRequest.invokeID_and_priority, normalRequest.cosem_attribute_descriptor, normalRequest.range_descriptor, normalRequest.entry_descriptor, size);
            DataBlock_SA dataBlock_SA = new DataBlock_SA(0, 1, byteList.GetRange(0, firstPayloadSize));
            Set_Request_With_First_DataBlock setRequestWithFirstDataBlock = new Set_Request_With_First_DataBlock(normalRequest.invokeID_and_priority, normalRequest.cosem_attribute_descriptor, dataBlock_SA, normalRequest.range_descriptor, normalRequest.entry_descriptor);
            retList.Add(setRequestWithFirstDataBlock);
            var restDataSize = byteList.Count - firstPayloadSize;
            var otherBlocksPayloadSize = Set_Request_With_Datablock.sizeOfPayLoad(size);
            // Ceiling division: a partial remainder adds one more block.
            var numberOfBlocks = restDataSize / otherBlocksPayloadSize;
            if ((restDataSize % otherBlocksPayloadSize != 0))
                numberOfBlocks++;
            for (var i = 0; i < numberOfBlocks; i++)
            {
                var dataBlock = default(DataBlock_SA);
                // The last block takes every remaining byte rather than a full payload, so a short
                // tail stays inside the list. If nothing remains after the first block, the loop
                // runs zero times and the first block, with 0 in that position, is the only one.
                if (i == numberOfBlocks - 1)
                    dataBlock = new DataBlock_SA(getLastBlockByte(meter), (uint)i + 2, byteList.GetRange(firstPayloadSize + i * otherBlocksPayloadSize, byteList.Count - (firstPayloadSize + i * otherBlocksPayloadSize)));
                else
                    dataBlock = new DataBlock_SA(0, (uint)i + 2, byteList.GetRange(firstPayloadSize + i * otherBlocksPayloadSize, otherBlocksPayloadSize));
                // Following blocks repeat only the invoke id and priority, not the descriptor.
                var setRequestWithDataBlock = new Set_Request_With_Datablock(normalRequest.invokeID_and_priority, dataBlock);
                retList.Add(setRequestWithDataBlock);
            }
            return retList;
        }

        /// <summary>
        /// Same chunking as the normal Set splitter, but the data is the serialized value list and
        /// the first APDU carries the whole attribute descriptor list with selectors; later blocks
        /// are ordinary Set_Request_With_Datablock APDUs.
        /// </summary>
        static List<XDLMS_APDU> FillListOfListBlocks(Set_Request_With_List listRequest, int size, DlmsCosemMeter meter)
        {
            var retList = new List<XDLMS_APDU>();
            var byteList = listRequest.value_list_ToByteList();
            var firstPayloadSize = Set_Request_With_List_And_First_Datablock.sizeOfPayLoad(listRequest.attribute_descriptor_list_with_sel, size);
            DataBlock_SA dataBlock_SA = new DataBlock_SA(0, 1, byteList.GetRange(0, firstPayloadSize));
            Set_Request_With_List_And_First_Datablock setRequestWithListAndFirstDatablock = new Set_Request_With_List_And_First_Datablock(listRequest.invokeID_and_priority, listRequest.attribute_descriptor_list_with_sel, dataBlock_SA);
            retList.Add(setRequestWithListAndFirstDatablock);
            var restDataSize = byteList.Count - firstPayloadSize;
            var otherBlocksPayloadSize = Set_Request_With_Datablock.sizeOfPayLoad(size);
            var numberOfBlocks = restDataSize / otherBlocksPayloadSize;
            if ((restDataSize % otherBlocksPayloadSize != 0))
                numberOfBlocks++;
            for (var i = 0; i < numberOfBlocks; i++)
            {
                var dataBlock = default(DataBlock_SA);
                if (i == numberOfBlocks - 1)
                    dataBlock = new DataBlock_SA(getLastBlockByte(meter), (uint)i + 2, byteList.GetRange((firstPayloadSize) + (i * otherBlocksPayloadSize), byteList.Count - (firstPayloadSize + i * otherBlocksPayloadSize)));
                else
                    dataBlock = new DataBlock_SA(0, (uint)i + 2, byteList.GetRange((firstPayloadSize) + (i * otherBlocksPayloadSize), otherBlocksPayloadSize));
                var setRequestWithDataBlock = new Set_Request_With_Datablock(listRequest.invokeID_and_priority, dataBlock);
                retList.Add(setRequestWithDataBlock);
            }
            return retList;
        }

        /// <summary>
        /// Action counterpart of the normal splitter: the method parameters from the TLV go into
        /// Action_Request_With_First_Pblock with the method descriptor, then
        /// Action_Request_With_Pblock APDUs numbered from 2.
        /// </summary>
        static List<XDLMS_APDU> FillListOfNormalBlocks(Action_Request_Normal normalRequest, int size, DlmsCosemMeter meter)
        {
            var retList = new List<XDLMS_APDU>();
            var byteList = TlvAxdr.TLV_toDATA(normalRequest.tlv);
            var firstPayloadSize = Action_Request_With_First_Pblock.sizeOfPayLoad(normalRequest.cosem_method_descriptor, size);
            DataBlock_SA dataBlock_SA = new DataBlock_SA(0, 1, byteList.GetRange(0, firstPayloadSize));
            Action_Request_With_First_Pblock actionRequestWithFirstPblock = new Action_Request_With_First_Pblock(normalRequest.invokeID_and_priority, normalRequest.cosem_method_descriptor, dataBlock_SA);
            retList.Add(actionRequestWithFirstPblock);
            var restDataSize = byteList.Count - firstPayloadSize;
            var blockDataSize = Action_Request_With_Pblock.sizeOfPayLoad(size);
            var numberOfBlocks = restDataSize / blockDataSize;
            if ((restDataSize % blockDataSize != 0))
                numberOfBlocks++;

            for (var i = 0; i < numberOfBlocks; i++)
            {
                var dataBlock = default(DataBlock_SA);
                if (i == numberOfBlocks - 1)
                    dataBlock = new DataBlock_SA(getLastBlockByte(meter), (uint)i + 2, byteList.GetRange(firstPayloadSize + (i * blockDataSize), byteList.Count - (firstPayloadSize + i * blockDataSize)));
                else
                    dataBlock = new DataBlock_SA(0, (uint)i + 2, byteList.GetRange(firstPayloadSize + (i * blockDataSize), blockDataSize));
                var actionRequestWithPblock = new Action_Request_With_Pblock(normalRequest.invokeID_and_priority, dataBlock);
                retList.Add(actionRequestWithPblock);
            }
            return retList;
        }




        /// <summary>
        /// Action list counterpart: the serialized value list is split, the first APDU carries the
        /// method descriptor list, and later ones are Action_Request_With_Pblock.
        /// </summary>
        static List<XDLMS_APDU> FillListOfListBlocks(Action_Request_With_List listRequest, int size, DlmsCosemMeter meter)
        {
            var retList = new List<XDLMS_APDU>();
            var byteList = listRequest.value_list_ToByteList();
            var firstPayloadSize = Action_Request_With_List_And_First_Pblock.sizeOfPayLoad(listRequest.cosem_method_descriptor_list, size);
            DataBlock_SA dataBlock_SA = new DataBlock_SA(0, 1, byteList.GetRange(0, firstPayloadSize));
            Action_Request_With_List_And_First_Pblock actionRequestWithListAndFirstPblock = new Action_Request_With_List_And_First_Pblock(listRequest.invokeID_and_priority, listRequest.cosem_method_descriptor_list, dataBlock_SA);
            retList.Add(actionRequestWithListAndFirstPblock);
            var restDataSize = byteList.Count - firstPayloadSize;
            // Later blocks use the same payload size as in the normal Action splitter, since both
            // emit Action_Request_With_Pblock.
            var blockDataSize = Action_Request_With_Pblock.sizeOfPayLoad(size);
            var numberOfBlocks = restDataSize / blockDataSize;
            if ((restDataSize % blockDataSize != 0))
                numberOfBlocks++;

            for (var i = 0; i < numberOfBlocks; i++)
            {
                var dataBlock = default(DataBlock_SA);
                if (i == numberOfBlocks - 1)
                    dataBlock = new DataBlock_SA(getLastBlockByte(meter), (uint)i + 2, byteList.GetRange((firstPayloadSize) + (i * blockDataSize), byteList.Count - (firstPayloadSize + i * blockDataSize)));
                else
                    dataBlock = new DataBlock_SA(0, (uint)i + 2, byteList.GetRange((firstPayloadSize) + (i * blockDataSize), blockDataSize));
                var actionRequestWithPblock = new Action_Request_With_Pblock(listRequest.invokeID_and_priority, dataBlock);
                retList.Add(actionRequestWithPblock);
            }
            return retList;
        }
        /// <summary>
        /// Value placed in the first DataBlock_SA argument of the final block only; it depends on
        /// whether the meter's logical device name starts with the character 0.
        /// </summary>
        static byte getLastBlockByte(DlmsCosemMeter meter)
        {
            return (meter.LogicalDeviceName.DeviceName.StartsWith("0")) ? (byte)0xff : (byte)0x01;
        }
    }
}
