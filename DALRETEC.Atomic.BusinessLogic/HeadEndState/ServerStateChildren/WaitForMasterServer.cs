/*
 * Holds the head-end server while the master server is down: it does nothing and names no next
 * step, keeping the state it replaced until the master comes back.
 */
using DALRETEC.Atomic.BusinessLogic.Server;

namespace DALRETEC.Atomic.BusinessLogic.HeadEndState.ServerStateChildren
{
    public class WaitForMasterServer:ServerState
    {
        ServerState lastState;
        public WaitForMasterServer(ServerState lastState)
        {
            this.lastState = lastState;
        }

        public override void process()
        {
            //Here we just return
        }

        public override ServerState specifyNext()
        {
            //Here we just return
            return null;
        }

        /// <summary>
        /// When the master is up, the saved state is put back on the server and the server is
        /// initialized again.
        /// </summary>
        public override void MasterServerUpNotifty()
        {
            //Re store the last state
            HeadEndServer.Instance.ServerState = lastState;
            HeadEndServer.Instance.initialize();
        }
    }
}
