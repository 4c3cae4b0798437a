using Contracts;
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren.General_Block_Transfer;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.WrapperBasedComponents.GbtStateMachine;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.WrapperBasedComponents.GbtStateMachine.StatesChildren;
using System;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.WrapperBasedComponents
{
    /// <summary>
    /// Runs one general block transfer with a meter through the state chain, from either end:
    /// the client splitting a request into blocks, or the meter's first block arriving. The
    /// outcome is read afterwards with getResult and getError.
    /// </summary>
    public class Gbt
    {
        private DlmsCosemMeter meterParent;
        private GbtBaseState lastState;
        private ReadingQuality error;

        public Gbt(DlmsCosemMeter meterParent)
        {
            this.meterParent = meterParent;
        }
        public async Task onClientDecideToGbtTransfer(APDU sendingPacket)
        {
            await run(new CalculateSendingBnBlocksState(meterParent, sendingPacket));
        }
        public async Task onGbtReceivedFromServer(GeneralBlockTransfer firstGeneralBlockTransferReceived)
        {
            await run(new InitializeState(meterParent, firstGeneralBlockTransferReceived));
        }
        /// <summary>
        /// Each state hands its successor the shared transfer state; the chain ends when a state
        /// names none (EndState). A state that throws ends the transfer with that failure, unless
        /// it already carries an error of the transfer, which is kept instead.
        /// </summary>
        private async Task run(GbtBaseState state)
        {
            try
            {
                while (state != null)
                {
                    lastState = state;
                    await state.doAndNext();
                    state = state.nextState;
                }
            }
            catch (Exception ex)
            {
                error = lastState.getError() ?? new ReadingQuality(Errors.GENERAL_BLOCK_TRANSFER_ERROR, ex.Message, SystemIdentifierCode.ReceiveFromMeter);
            }
        }
        /// <summary>
        /// The APDU joined from the received blocks, or null when the transfer failed.
        /// </summary>
        public XDLMS_APDU getResult()
        {
            return getError() == null && lastState != null ? lastState.getResult() : null;
        }
        public ReadingQuality getError()
        {
            return error ?? lastState?.getError();
        }
    }
}
