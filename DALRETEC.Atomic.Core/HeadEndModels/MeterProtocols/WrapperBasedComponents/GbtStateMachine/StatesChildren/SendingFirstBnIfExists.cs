/*
 * Sends outgoing block 1 on its own, with streaming off since it is the only block in the list,
 * then moves on to receiving the server's reply.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.WrapperBasedComponents.GbtStateMachine.StatesChildren
{
    public class SendingFirstBnIfExists : GbtBaseState
    {

        protected override GbtBaseState specfyNext()
        {
            return new ReceiveBnBlockDatasState();
        }

        protected override async Task process()
        {

            // Key 1 exists because InitializeState picks this state only when sendingBnBlocks is
            // non-empty, and CalculateSendingBnBlocksState numbers blocks from 1.
            List<BnBlockData> tosend= new List<BnBlockData>(new BnBlockData[] {sendingBnBlocks[1] });
            await sendBnBlocks(tosend, CLIENT_WINDOW_SIZE);
        }

        public override string TAG => "SendingFirstBnIfExists";

    }
}
