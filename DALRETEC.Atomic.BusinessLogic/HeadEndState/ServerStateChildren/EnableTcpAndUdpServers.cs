/*
 * Re-enables the TCP and UDP servers through ServerManager, then moves to RunListenters. If the
 * master was reported down, it moves instead to a WaitForMasterServer built from this state, and a
 * down notice also kicks the server manager.
 */
using DALRETEC.Atomic.Servers;

namespace DALRETEC.Atomic.BusinessLogic.HeadEndState.ServerStateChildren
{
    public class EnableTcpAndUdpServers : ServerState
    {
        public override void process()
        {
            ServerManager.Instance.ReEnable();

            base.process();
        }
        public override ServerState specifyNext()
        {
            if (masterIsOutOfAccess)
            {
                return new WaitForMasterServer(this);
            }
            else
            {
                return new RunListenters();
            }
        }

        public override void MasterServerDownNotifty()
        {
            ServerManager.Instance.Kick();

            base.MasterServerDownNotifty();
        }
    }
}
