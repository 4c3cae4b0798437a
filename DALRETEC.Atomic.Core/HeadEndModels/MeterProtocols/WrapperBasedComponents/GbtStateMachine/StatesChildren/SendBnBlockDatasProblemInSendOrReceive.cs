/*
 * Recovery state after gaps are found: each visit counts a retry and resends either the block the
 * client next expects to carry or the blocks the server missed, then goes back to receiving. Once
 * the count reaches MAX_RETRY_ON_FAILURES, it sends an abort block and moves to an error state.
 * Only one kind of gap is handled per visit, and client-side gaps come first. The lists are
 * supplied by whoever creates the state, because initializeNextStep does not carry them.
 */
using Contracts;
using static DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses.BlockControl;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren.General_Block_Transfer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.WrapperBasedComponents.GbtStateMachine.StatesChildren
{
    public class SendBnBlockDatasProblemInSendOrReceive : GbtBaseState
    {

        public SendBnBlockDatasProblemInSendOrReceive(List<ushort> serverDoesNotReceivedFromClient, List<ushort> clientDoesNotReceivedFromServer)
        {
            this.serverDoesNotReceivedFromClient = serverDoesNotReceivedFromClient;
            this.clientDoesNotReceivedFromServer = clientDoesNotReceivedFromServer;
        }

        protected override GbtBaseState specfyNext()
        {
            if (numRetryOnFailures < MAX_RETRY_ON_FAILURES)
            {
              
                    return new ReceiveBnBlockDatasState();
                
            }
            else
            {
                return new ErrorInGeneralBlockTransferState(new ReadingQuality(Errors.GENERAL_BLOCK_TRANSFER_ERROR, string.Format("General block transfer error in sending/receiving after {0} tries", MAX_RETRY_ON_FAILURES), SystemIdentifierCode.ReceiveFromMeter));
            }
        }

        protected override async Task process()
        {
            // Pre-increment: a count of 4 becomes 5, which triggers the abort, and specfyNext then
            // sees 5 and picks the error state.
            if (++numRetryOnFailures >= MAX_RETRY_ON_FAILURES)// just for aborted state
            {
                await sendTheAbortBlock();
                return;
            }
            else
            {
                if(clientDoesNotReceivedFromServer.Count>0)
                {
                    // The window is the span of missing numbers. For example, missing {3, 5} gives
                    // 5 - 3 + 1 = 3, which is allowed, while {3, 6} gives 4 and throws. The span
                    // is passed as the window size of the block sent.
                    byte clientWindowSize = (byte)(clientDoesNotReceivedFromServer.Max() - clientDoesNotReceivedFromServer.Min() + 1);
                    if(clientWindowSize> CLIENT_WINDOW_SIZE)
                    {
                        throw new Exception(string.Format("Client windows size in recovery equals to {0} and must not be greater than {1}", clientWindowSize, CLIENT_WINDOW_SIZE));
                    }
                    // Sends block CBn + 1 if it is queued; otherwise it sends an empty placeholder
                    // with that number.
                    BnBlockData sendForRecoveryBnBlockData = null;
                    if (sendingBnBlocks != null && sendingBnBlocks.Count > 0)
                        if (sendingBnBlocks.ContainsKey((ushort)(CBn + 1)))
                            sendForRecoveryBnBlockData = sendingBnBlocks[(ushort)(CBn + 1)];
                    if (sendForRecoveryBnBlockData == null)
                        sendForRecoveryBnBlockData = new BnBlockData() { Bn = (ushort)(CBn + 1), blockData = null };

                    var tosend= new List<BnBlockData>();
                    tosend.Add(sendForRecoveryBnBlockData);
                    await sendBnBlocks(tosend, clientWindowSize);
                    return;

                }
                else if(serverDoesNotReceivedFromClient.Count>0)
                {
                    // Rebuilds each block the server missed from sendingBnBlocks, or uses an empty
                    // placeholder for numbers that are not queued.
                    List<BnBlockData> tosend = new List<BnBlockData>();
                    for (int i=0;i< serverDoesNotReceivedFromClient.Count; i++)
                    {
                        BnBlockData sendForRecoveryBnBlockData = null;
                        if (sendingBnBlocks != null && sendingBnBlocks.Count > 0)
                            if (sendingBnBlocks.ContainsKey(serverDoesNotReceivedFromClient[i]))
                                sendForRecoveryBnBlockData = sendingBnBlocks[serverDoesNotReceivedFromClient[i]];
                        if (sendForRecoveryBnBlockData == null)
                            sendForRecoveryBnBlockData = new BnBlockData() { Bn =serverDoesNotReceivedFromClient[i], blockData = null };
                        tosend.Add(sendForRecoveryBnBlockData);
                        sendForRecoveryBnBlockData = null;
                    }
                    // The resend may not exceed the window the server last advertised in SW.
                    if (tosend.Count >SW)
                    {
                        throw new Exception(string.Format("Server windows size in recovery equals to {0} and must not be greater than {1}", tosend.Count, SW));
                    }
                    await sendBnBlocks(tosend, CLIENT_WINDOW_SIZE);
                    return;

                }
            }
        }
        private async Task sendTheAbortBlock()
        {
            try
            {
                // Block number 0 and ack 0, with last block set and no streaming, form the abort
                // pattern that abortedByServer also recognizes. A failed send is ignored, so the
                // error state is still reached.
                var abortBlock = new GeneralBlockTransfer(LastBlock.LastBlock, Streaming.NoStreamingActive, CLIENT_WINDOW_SIZE, 0, 0, ParsersAndDecoders.Axdr.MakeVariableLength(0));
                await meterParent.SendPacket(abortBlock);
            }
            catch (Exception ex)
            { }
        }
        public override string TAG => "SendBnBlockDatasProblemInSendOrReceive";
    }
}
