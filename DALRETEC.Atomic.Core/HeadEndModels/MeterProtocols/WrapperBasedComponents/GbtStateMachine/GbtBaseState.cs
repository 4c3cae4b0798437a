/*
 * Base of a state machine that runs general block transfer (GBT) exchanges with a meter: each
 * state does its work in process, picks a successor in specfyNext and hands the shared session
 * fields to it. A driver calls doAndNext on the current state and then moves to nextState until it
 * is null. The block dictionaries are passed by reference, so all states work on the same
 * collections, while the counters, flags and retry count are copied forward as values.
 * sendBnBlocks sends a window of blocks and raises CBn. receiveGeneralBlockTransfers reads
 * streamed blocks until streaming stops, updates CBnAck, SLB and SW, and reports gaps through two
 * hooks that do nothing unless a subclass overrides them.
 */
using Contracts;
using DALRETEC.Atomic.Core.CosemApdus;
using static DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses.BlockControl;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren.General_Block_Transfer;
using DALRETEC.Atomic.Core.Command;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.WrapperBasedComponents.GbtStateMachine
{
    public abstract class GbtBaseState
    {
        /// <summary>
        /// Set by doAndNext; null means the exchange is over, as EndState returns.
        /// </summary>
        public GbtBaseState nextState { get; set; }
        public Dictionary<ushort, BnBlockData> sendingBnBlocks { get; set; }
        public Dictionary<ushort, BnBlockData> receivingBnBlocks { get; set; }
        /// <summary>
        /// CBn is the highest block number this client has sent; CBnAck is the highest block number
        /// received in sequence from the server, and it is sent back as the acknowledgement.
        /// </summary>
        public ushort CBn { get; set; }
        public ushort CBnAck { get; set; }
        /// <summary>
        /// SLB and SW hold the last-block flag and the window size advertised in the most recently
        /// received server block.
        /// </summary>
        public LastBlock SLB { get; set; }
        public byte SW { get; set; }
        public int numRetryOnFailures { get; set; }
        public DlmsCosemMeter meterParent { get; set; }
        /// <summary>
        /// Window size advertised in blocks this client sends, and the upper limit on the recovery
        /// window in the retry state.
        /// </summary>
        protected const byte CLIENT_WINDOW_SIZE = 3;

        public const int MAX_RETRY_ON_FAILURES = 5;
        /// <summary>
        /// initializeNextStep does not carry these lists forward, so each state that uses them must
        /// set them itself, for example through its constructor.
        /// </summary>
        protected List<ushort> serverDoesNotReceivedFromClient;
        protected List<ushort> clientDoesNotReceivedFromServer;
        /// <summary>
        /// The order matters: specfyNext decides from the fields that process has just changed, and
        /// initializeNextStep can only copy them once nextState exists.
        /// </summary>
        public virtual async Task doAndNext()
        {
            await process();
            nextState = specfyNext();
            initializeNextStep();
        }
        protected virtual void initializeNextStep()
        {
            if (nextState != null)
            {
                nextState.receivingBnBlocks = receivingBnBlocks;
                nextState.sendingBnBlocks = sendingBnBlocks;
                nextState.meterParent = meterParent;
                nextState.CBn = CBn;
                nextState.CBnAck = CBnAck;
                nextState.SLB = SLB;
                nextState.SW = SW;
                nextState.numRetryOnFailures = numRetryOnFailures;
            }
        }
        protected abstract GbtBaseState specfyNext();
        protected abstract System.Threading.Tasks.Task process();
        public virtual XDLMS_APDU getResult() { return null; }
        /// <summary>
        /// Every block except the last in the list is sent with streaming active, and the last with
        /// streaming off, so the server can tell where the window ends. For example, blocks 1, 2
        /// and 3 go out as streaming, streaming, not streaming, and CBn ends at 3. Each block
        /// carries CBnAck as its acknowledgement.
        /// </summary>
        public virtual async Task sendBnBlocks(List<BnBlockData> sendingBnBlocks, byte windowSize)
        {
            for (int i = 0; i < sendingBnBlocks.Count(); i++)
            {
                GeneralBlockTransfer generalBlockTransfer = sendingBnBlocks[i].toGeneralBlockTransfer(getClientLastBlock(sendingBnBlocks[i]), Streaming.StreamingActive, windowSize, CBnAck);
                if (i == sendingBnBlocks.Count() - 1)
                    generalBlockTransfer.blockControl.streaming = Streaming.NoStreamingActive;
                await meterParent.SendPacket(generalBlockTransfer);
                if (generalBlockTransfer.blockNumber > CBn)
                    CBn = generalBlockTransfer.blockNumber;
            }
        }
        /// <summary>
        /// A block counts as the last one when there is nothing queued to send, or when its number
        /// equals the key of the final entry in the sendingBnBlocks enumeration.
        /// </summary>
        protected virtual LastBlock getClientLastBlock(BnBlockData bnBlockData)
        {
            LastBlock lastBlock = LastBlock.NotLastBlock;
            if (sendingBnBlocks == null || sendingBnBlocks.Count() == 0)
            {
                lastBlock = LastBlock.LastBlock;
            }
            else
            {
                lastBlock = bnBlockData.Bn == sendingBnBlocks.Last().Key ? LastBlock.LastBlock : LastBlock.NotLastBlock;
            }
            return lastBlock;
        }


        /// <summary>
        /// Returns every block read in this pass, or null if the server aborted. If a read throws,
        /// CBnAck + 1 is recorded as missing and the blocks read so far are returned.
        /// </summary>
        public virtual async Task<List<GeneralBlockTransfer>> receiveGeneralBlockTransfers()
        {
            List<GeneralBlockTransfer> generalBlockTransfers = new List<GeneralBlockTransfer>();

            GeneralBlockTransfer generalBlockTransfer = new GeneralBlockTransfer();
            ushort lastReceived = CBnAck;
            do
            {
                try
                {
                    generalBlockTransfer = (GeneralBlockTransfer)await this.meterParent.GetSpecificPacket("GENERAL_BLOCK_TRANSFER");

                }
                catch (Exception ex)
                {
                    addToClientDoesNotReceivedFromServer((ushort)(CBnAck + 1));
                    break;
                }
                generalBlockTransfers.Add(generalBlockTransfer);

                lastReceived = generalBlockTransfer.blockNumber;

                SLB = generalBlockTransfer.blockControl.lastBlock;

                SW = generalBlockTransfer.blockControl.windowAdvertise;

                if (abortedByServer(generalBlockTransfer))//for aborted state
                {
                    return null;
                }
                // Only an in-sequence block advances CBnAck; out-of-order blocks leave it where it
                // was.
                if (generalBlockTransfer.blockNumber == CBnAck + 1)
                {
                    CBnAck = generalBlockTransfer.blockNumber;
                }
                else if (generalBlockTransfer.blockNumber == lastReceived + 1)
                {

                }
                else
                {
                    // Records every number in the gap as missing. For example, with CBnAck = 2 and
                    // block 5 arriving, blocks 3 and 4 are recorded and CBnAck stays 2.
                    for (ushort i = (ushort)(CBnAck + 1); i < generalBlockTransfer.blockNumber; i++)
                    {
                        addToClientDoesNotReceivedFromServer(i);
                    }
                }

                if (generalBlockTransfer.blockNumberAck == CBn)
                {

                }
                else
                {
                    // When the server's acknowledgement lags CBn, as many numbers as the server's
                    // advertised window, starting just after the ack, are recorded as not received
                    // by the server. For example, ack 1 with window 3 records 2, 3 and 4.
                    for (ushort i = (ushort)(generalBlockTransfer.blockNumberAck + 1); i < (generalBlockTransfer.blockNumberAck + 1) + generalBlockTransfer.blockControl.windowAdvertise; i++)
                    {
                        addToServerDoesNotReceivedFromClient(i);
                    }
                }

            } while (generalBlockTransfer.blockControl.streaming == Streaming.StreamingActive);
            return generalBlockTransfers;
        }
        public bool isAborted { get; set; }
        /// <summary>
        /// Treats a block as an abort when it is a last block with no streaming and both its number
        /// and its ack are 0, or when the server acknowledges a block above CBn. isAborted is reset
        /// on each call.
        /// </summary>
        private bool abortedByServer(GeneralBlockTransfer generalBlockTransfer)
        {
            isAborted = false;
            if (generalBlockTransfer.blockControl.lastBlock == LastBlock.LastBlock && generalBlockTransfer.blockControl.streaming == Streaming.NoStreamingActive && generalBlockTransfer.blockNumber == 0 && generalBlockTransfer.blockNumberAck == 0)
            {
                isAborted = true;
            }
            else if (generalBlockTransfer.blockNumberAck > CBn)
            {
                isAborted = true;
            }
            return isAborted;
        }

        /// <summary>
        /// Hook for the gap detection above; it does nothing in this class.
        /// </summary>
        public virtual void addToServerDoesNotReceivedFromClient(ushort bn)
        {

        }
        public virtual void addToClientDoesNotReceivedFromServer(ushort bn)
        {
        }
        /// <summary>
        /// States that end in failure or success override this; here no error is reported.
        /// </summary>
        internal virtual ReadingQuality getError()
        {
            return null;
        }
        /// <summary>
        /// Name that identifies the state.
        /// </summary>
        public abstract string TAG { get; }
    }



}
