/*
 * Resets the per-transfer counters, seeds the received blocks with a first server block when one
 * is supplied, and then chooses whether the exchange starts by sending, by receiving more blocks,
 * or by moving on to SendingRemainingBnBlockDatas.
 */
using static DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses.BlockControl;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren.General_Block_Transfer;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.WrapperBasedComponents.GbtStateMachine.StatesChildren
{
    public class InitializeState : GbtBaseState
    {
        private GeneralBlockTransfer firstGeneralBlockTransferReceived;

        /// <summary>
        /// Without a meter argument, meterParent comes from the previous state through
        /// initializeNextStep.
        /// </summary>
        public InitializeState(GeneralBlockTransfer firstGeneralBlockTransferReceived)
        {
            this.firstGeneralBlockTransferReceived = firstGeneralBlockTransferReceived;
        }
        public InitializeState(DlmsCosemMeter meterParent, GeneralBlockTransfer firstGeneralBlockTransferReceived)
        {
            this.meterParent = meterParent;
            this.firstGeneralBlockTransferReceived = firstGeneralBlockTransferReceived;
        }
        /// <summary>
        /// Queued outgoing blocks take priority. Otherwise, a first block that is still streaming
        /// means more server blocks are due.
        /// </summary>
        protected override GbtBaseState specfyNext()
        {
            if (sendingBnBlocks != null && sendingBnBlocks.Count > 0)
            {
                return new SendingFirstBnIfExists();
            }
            else
            {
                if (firstGeneralBlockTransferReceived != null && firstGeneralBlockTransferReceived.blockControl.streaming == Streaming.StreamingActive)
                {
                    return new ReceiveBnBlockDatasState();
                }
                else
                {
                    return new SendingRemainingBnBlockDatas();
                }

            }

        }
        protected override async Task process()
        {
            // A new receive dictionary replaces the old one, while sendingBnBlocks is left as
            // handed over. SW stays 1 when no first block was given.
            receivingBnBlocks = new Dictionary<ushort, BnBlockData>();
            CBn = 0;
            CBnAck = 0;
            numRetryOnFailures = 0;
            SW = 1;
            if (firstGeneralBlockTransferReceived != null)
            {
                // The block is stored and SLB/SW are taken from it before the number check, so a
                // bad first block throws after these fields have already changed.
                receivingBnBlocks.Add(firstGeneralBlockTransferReceived.blockNumber, BnBlockData.fillByGeneralBlockTransfer(firstGeneralBlockTransferReceived));
                SLB = firstGeneralBlockTransferReceived.blockControl.lastBlock;
                SW = firstGeneralBlockTransferReceived.blockControl.windowAdvertise;


                if (firstGeneralBlockTransferReceived.blockNumber != 1)
                    throw new Exception("first gbt receiving block number must be 1 but the block number is " + firstGeneralBlockTransferReceived.blockNumber);
                // Always 1 here, because any other number has already thrown.
                CBnAck = firstGeneralBlockTransferReceived.blockNumber;
            }
        }

        public override string TAG => "InitializeState";
    }
}
