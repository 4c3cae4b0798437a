/*
 * Passes a failure on without further I/O. process does nothing, so doAndNext goes straight to an
 * EndState holding the ReadingQuality given to the constructor.
 */
using Contracts;
using static DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses.BlockControl;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren.General_Block_Transfer;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.WrapperBasedComponents.GbtStateMachine.StatesChildren
{
    /// <summary>
    /// Carries a failure to EndState, which passes it on through getError.
    /// </summary>
    public class ErrorInGeneralBlockTransferState : GbtBaseState
    {

        private ReadingQuality errorMessage { get; set; }
        public ErrorInGeneralBlockTransferState(ReadingQuality errorMessage) { this.errorMessage = errorMessage; }

        protected override GbtBaseState specfyNext()
        {
            // getError returns errorMessage, so the EndState carries exactly the value this state
            // was built with.
            return new EndState() { errorReadingQuality = getError() };
        }
        protected override async Task process()
        {
        }
        internal override ReadingQuality getError()
        {
            return errorMessage;
        }
        public override string TAG => "ErrorInGeneralBlockTransferState";
    }
}
