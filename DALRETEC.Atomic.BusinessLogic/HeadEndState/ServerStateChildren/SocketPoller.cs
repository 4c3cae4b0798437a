using DALRETEC.Atomic.BusinessLogic.Server;
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Servers;
using System.Threading.Tasks;


namespace DALRETEC.Atomic.BusinessLogic.HeadEndState.ServerStateChildren
{
    /// <summary>
    /// Cycle step that follows SendAsyncResponsesEngine and leads to MeterHexLogger; it starts the
    /// polling of connected meters for dropped sockets on a background task.
    /// </summary>
    public class SocketPoller : ServerState
    {
        public override void MasterServerDownNotifty()
        {
            base.MasterServerDownNotifty();
        }

        public override void process()
        {
            Task.Factory.StartNew(() => ServerManager.Instance.PollSockets());
            base.process();
        }

        public override ServerState specifyNext()
        {
            return new MeterHexLogger();
        }
    }
}
