using static Contracts.Enums;
using DALRETEC.Atomic.Servers;
using System;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.BusinessLogic.HeadEndState.ServerStateChildren
{
    /// <summary>
    /// Starts the listeners on a background task. A busy port or killed listeners throw instead,
    /// which stops initialize unless the state is wrapped.
    /// </summary>
    public class RunListenters : ServerState
    {
        public override void process()
        {
            if (ServerManager.Instance.IsPortBusy())
                throw new Exception(serverStartResult.PortIsBusy.ToString());// tells the master service that the BELTEMEX came-up, but there was problem in opening the port

            if (ServerManager.Instance.KillListener)
            {
                // The message text is checked by the unit-test side.
                throw new Exception("listeners are killed");    // must be the same at the unit-test HE side.
            }

            // Exceptions from RunListeners surface only on the task, not here.
            Task.Factory.StartNew(() => ServerManager.Instance.RunListeners());    // fire a thread/task for running the listeners

            base.process();
        }
        public override ServerState specifyNext()
        {
            return new SendAsyncResponsesEngine();
        }

        public override void MasterServerDownNotifty()
        {
            base.MasterServerDownNotifty();
        }

        
    }
}
