/*
 * When hex logging is enabled, starts the shared meter hex log engine at the logger ip received
 * from the master, then moves to RegisteringToMaster.
 */
using DALRETEC.Atomic.BusinessLogic.Server;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.Logger;

namespace DALRETEC.Atomic.BusinessLogic.HeadEndState.ServerStateChildren
{
    public class MeterHexLogger : ServerState
    {
        public override void MasterServerDownNotifty()
        {
            base.MasterServerDownNotifty();
        }

        public override void process()
        {
            if (ConfigurableConsts.HexLogEnabled)
            {
                startTheLogger(HeadEndServer.Instance.heInitializationValues.loggerIp);
            }
            base.process();
        }
        public override ServerState specifyNext()
        {
            return new RegisteringToMaster();
        }

       /// <summary>
       /// Also called by HeadEndServer when the logger reports it is up; it sets the ip on the
       /// shared engine, then starts it.
       /// </summary>
       public static void startTheLogger(string ip)
        {
            MeterHexLogEngine.Instance.ip = ip;
            MeterHexLogEngine.Instance.Start();
        } 
    }

}
