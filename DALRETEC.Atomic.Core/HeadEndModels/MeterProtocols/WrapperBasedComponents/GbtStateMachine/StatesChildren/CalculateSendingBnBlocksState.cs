/*
 * First state when an APDU has to be sent: it splits the encoded packet into numbered blocks that
 * fit the meter's maximum receive PDU size, then hands them to a fresh InitializeState.
 */
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.WrapperBasedComponents.GbtStateMachine.StatesChildren
{
    public class CalculateSendingBnBlocksState : GbtBaseState
    {
        private APDU sendingPacket;

        public CalculateSendingBnBlocksState(DlmsCosemMeter meterParent, APDU sendingPacket)
        {
            this.meterParent = meterParent;
            this.sendingPacket = sendingPacket;
        }

        /// <summary>
        /// InitializeState gets no first received block, so it starts with an empty receive side;
        /// sendingBnBlocks reaches it through initializeNextStep.
        /// </summary>
        protected override GbtBaseState specfyNext()
        {
            return new InitializeState(null);
        }
        protected override async Task process()
        {
            int maxSizeOfPayload = CosemApdus.XdlmsApduChildren.General_Block_Transfer.GeneralBlockTransfer.maxSizeOfPayload(meterParent.ServerMaxReceivePduSize);
            sendingBnBlocks = calculateSendingBnBlockDatas(sendingPacket, maxSizeOfPayload);
        }
        /// <summary>
        /// Block numbers start at 1, and only the final block may be shorter. For example, 250
        /// bytes with a payload size of 100 gives 3 parts: block 1 holds bytes 0–99, block 2 holds
        /// 100–199 and block 3 holds 200–249. An empty packet gives no blocks. maxSizeOfPayload
        /// must be positive.
        /// </summary>
        public Dictionary<ushort, BnBlockData> calculateSendingBnBlockDatas(APDU sendingPacket, int maxSizeOfPayload)
        {
            Dictionary<ushort, BnBlockData> outs = new Dictionary<ushort, BnBlockData>();
            List<byte> allbytes = sendingPacket.toByteList();
            int size = allbytes.Count();
            int numParts = size / maxSizeOfPayload;
            if (size % maxSizeOfPayload != 0)
                numParts++;
            for (ushort i = 0; i < numParts; i++)
            {
                BnBlockData tmp = new BnBlockData();
                if (i == numParts - 1)
                {
                    tmp.blockData = allbytes.GetRange(i * maxSizeOfPayload, size - (i * maxSizeOfPayload));
                }
                else
                {
                    tmp.blockData = allbytes.GetRange(i * maxSizeOfPayload, maxSizeOfPayload);
                }
                tmp.Bn = (ushort)(i + 1);
                outs.Add(tmp.Bn, tmp);
            }
            return outs;
        }

        public override string TAG => "CalculateSendingBnBlocksState";
    }
}
