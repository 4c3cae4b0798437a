/*
 * Sends the client's next window of outgoing blocks. When none remain, it either finishes or sends
 * an empty block to keep the exchange going. everythingIsOver carries the outcome of process into
 * specfyNext, and any send leads to a new receive state.
 */
using static DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses.BlockControl;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren.General_Block_Transfer;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.WrapperBasedComponents.GbtStateMachine.StatesChildren
{
    class SendingRemainingBnBlockDatas : GbtBaseState
    {

        bool everythingIsOver = false;
        protected override GbtBaseState specfyNext()
        {
            if (everythingIsOver)
                return new EndState();
            return new ReceiveBnBlockDatasState();
        }
        protected override async Task process()
        {
            List<BnBlockData> tosend = new List<BnBlockData>();
            // Sends up to SW blocks following CBn, as many as the meter advertised.
            for (int i = 1; i <= SW; i++)
            {
                // Missing keys are skipped, not filled; for example, CBn 2 and SW 3 look up 3, 4
                // and 5, and if only 3 and 5 exist, both go out.
                if (sendingBnBlocks != null && sendingBnBlocks.Count > 0)
                    if (sendingBnBlocks.ContainsKey((ushort)(CBn + i)))
                        tosend.Add(sendingBnBlocks[(ushort)(CBn + i)]);
            }
            if (tosend.Count > 0)
            {
                // sendBnBlocks raises CBn to the highest block number sent, so the next round
                // looks past it.
                await sendBnBlocks(tosend, CLIENT_WINDOW_SIZE);
                return;
            }
            else
            {
                if (SLB == LastBlock.LastBlock)
                {
                    // This is set only when nothing is queued and the meter's last block has been
                    // seen.
                    everythingIsOver = true;
                    return;
                }
                else
                {
                    // With nothing left to send and the meter unfinished, an empty block acks what
                    // came in and asks for more.
                    tosend.Add(new BnBlockData() { Bn = (ushort)(CBn + 1), blockData = null });
                    await sendBnBlocks(tosend, CLIENT_WINDOW_SIZE);
                }
            }
        }

        public override string TAG => "SendingRemainingBnBlockDatas";
    }
}
