/*
 * Fetches the head-end initialization values from the master into HeadEndServer.Instance and, on
 * success, moves to EnableTcpAndUdpServers. On any failure it marks the master as out of access,
 * so the next state is a WaitForMasterServer built from this state.
 */
using DALRETEC.Atomic.BusinessLogic.Server;
using DALRETEC.Atomic.Common.ServiceClients;
using System;

namespace DALRETEC.Atomic.BusinessLogic.HeadEndState.ServerStateChildren
{
    public class GetInitializationVlauesFormMaster : ServerState
    {

        public override void process()
        {
            // Set before base.process so that specifyNext reads this run's outcome.
            masterIsOutOfAccess = !getInitializationValuesFromMaster();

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
                return new EnableTcpAndUdpServers();
            }
        }
        protected virtual bool getInitializationValuesFromMaster()
        {
            MasterServices sm = new MasterServices();
            // Close runs even when Open or the fetch throws; the exception itself is swallowed and
            // reported only as false.
            try
            {
                sm.Open();
                HeadEndServer.Instance.heInitializationValues = sm.MasterService.GetHeInitializationValues();
                return true;
            }
            catch (Exception ex)
            {
            }
            finally
            {
                sm.Close();
            }
            return false;
        }


    }
}
