/*
 * Starting state: does no work and moves straight to fetching initialization values from the
 * master.
 */
namespace DALRETEC.Atomic.BusinessLogic.HeadEndState.ServerStateChildren
{
    public class ServerState0 : ServerState
    {
        public override void process()
        {
            base.process();
        }
        public override ServerState specifyNext()
        {
            return new GetInitializationVlauesFormMaster();
        }
    }
}
