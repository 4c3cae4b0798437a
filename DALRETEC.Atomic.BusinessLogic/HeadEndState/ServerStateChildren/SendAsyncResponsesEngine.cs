/*
 * One step of the head-end server's state cycle: it starts sending ready asynchronous responses,
 * runs the base processing, and names SocketPoller as the next step.
 */
using DALRETEC.Atomic.BusinessLogic.Server;
using DALRETEC.Atomic.BusinessLogic.Services;
using DALRETEC.Atomic.Common.Logger;
using System.Threading;

namespace DALRETEC.Atomic.BusinessLogic.HeadEndState.ServerStateChildren
{
    public class SendAsyncResponsesEngine : ServerState
    {
        public override void MasterServerDownNotifty()
        {
            base.MasterServerDownNotifty();
        }

        public override ServerState specifyNext()
        {
            //Here, we specify the next state
            return new SocketPoller();
        }

        public override void process()
        {
            // The send runs on its own thread, so base.process runs at once and does not wait for
            // the send to finish.
            Thread sendThread = new Thread(AsyncEngines.TriggerAsyncSendReadyResponses);
            sendThread.Start();
            base.process();
        }
    }
}
