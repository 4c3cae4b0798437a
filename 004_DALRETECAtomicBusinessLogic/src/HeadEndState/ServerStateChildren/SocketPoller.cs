using DALRETEC.Atomic.BusinessLogic.Server;
using DALRETEC.Atomic.Common.Logger;


namespace DALRETEC.Atomic.BusinessLogic.HeadEndState.ServerStateChildren
{
    /// <summary>
    /// Cycle step that follows SendAsyncResponsesEngine and leads to MeterHexLogger; all its work
    /// is the base process.
    /// </summary>
    public class SocketPoller : ServerState
    {
        public override void MasterServerDownNotifty()
        {
            base.MasterServerDownNotifty();
        }

        public override void process()
        {
            base.process();
        }

        public override ServerState specifyNext()
        {
            return new MeterHexLogger();
        }
    }
}
