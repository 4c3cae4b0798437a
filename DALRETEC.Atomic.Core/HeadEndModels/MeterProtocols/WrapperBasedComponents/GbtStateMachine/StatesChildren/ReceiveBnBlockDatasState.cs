/*
 * Each round, process reads a window through receiveGeneralBlockTransfers, which updates SW, SLB,
 * CBnAck and isAborted and reports gaps through the two hooks this class overrides. The blocks
 * read are stored in the shared receivingBnBlocks. specfyNext then decides from those values
 * alone.
 */
using static DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses.BlockControl;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren.General_Block_Transfer;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Contracts;

using DALRETEC.Atomic.Core.Command;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.WrapperBasedComponents.GbtStateMachine.StatesChildren
{
    /// <summary>
    /// Receives one window and decides among abort, recovery, sending, finishing, or waiting again.
    /// </summary>
    internal class ReceiveBnBlockDatasState : GbtBaseState
    {
        public ReceiveBnBlockDatasState()
        {
            // A new instance starts with empty loss lists, and the same list objects are handed to
            // the recovery state.
            serverDoesNotReceivedFromClient = new List<ushort>();
            clientDoesNotReceivedFromServer = new List<ushort>();
        }

        public override void addToClientDoesNotReceivedFromServer(ushort bn)
        {
            clientDoesNotReceivedFromServer.Add(bn);
        }

        public override void addToServerDoesNotReceivedFromClient(ushort bn)
        {
            serverDoesNotReceivedFromClient.Add(bn);
        }
        protected override GbtBaseState specfyNext()
        {
            // isAborted comes from abortedByServer during this round's reads.
            if (isAborted)
            {
                return new ErrorInGeneralBlockTransferState(new ReadingQuality(Errors.GENERAL_BLOCK_TRANSFER_ABORTED, SystemIdentifierCode.ReceiveFromMeter));
            }
            else if (SW > 0)
            {
                if (clientDoesNotReceivedFromServer.Count > 0 || serverDoesNotReceivedFromClient.Count > 0)
                {
                    // Loss on either side goes to recovery, which receives these lists themselves
                    // rather than copies.
                    return new SendBnBlockDatasProblemInSendOrReceive(serverDoesNotReceivedFromClient, clientDoesNotReceivedFromServer);
                }
                else
                {
                    return new SendingRemainingBnBlockDatas();
                }
            }
            else
            {
                if (SLB == LastBlock.LastBlock)
                {
                    return new EndState();
                }
                else
                {
                    // Returning this loops on the same instance, so its loss lists keep growing
                    // across rounds.
                    return this;
                }
            }
        }
        protected override async Task process()
        {
            var received = await receiveGeneralBlockTransfers();
            // A null result means the meter aborted, so nothing is stored and specfyNext turns
            // isAborted into the error state.
            if (received == null)
                return;
            foreach (var item in received)
            {
                // Add throws on a duplicate block number, so a block received twice fails the
                // transfer.
                receivingBnBlocks.Add(item.blockNumber, BnBlockData.fillByGeneralBlockTransfer(item));
            }
        }

        public override string TAG => "ReceiveBnBlockDatasState";
    }
}
