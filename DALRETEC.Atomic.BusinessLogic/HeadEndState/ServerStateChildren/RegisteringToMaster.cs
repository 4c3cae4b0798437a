/*
 * Registers this server's local addresses with the master through HeadEndServer, then moves to
 * InitializeBeltemexMqttClient.
 */
using DALRETEC.Atomic.BusinessLogic.Server;

namespace DALRETEC.Atomic.BusinessLogic.HeadEndState.ServerStateChildren
{
    public class RegisteringToMaster : ServerState
    {
        public override void process()
        {
            HeadEndServer.Instance.RegisteringToMaster();

            base.process();
        }
        public override ServerState specifyNext()
        {
            return new InitializeBeltemexMqttClient();
        }
    }
}
