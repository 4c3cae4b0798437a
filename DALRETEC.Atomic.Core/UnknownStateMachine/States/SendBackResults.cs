/*
 * Sends the machine's readings back to the master over RabbitMQ for async requests, then moves to
 * EndState. It picks one sender from the ASYNC_BASIC_RESPONSES pool by the first reading's id. It
 * logs a line to the "lock" debug file just before sending.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Hes.Models;
using RabbitMq.Sender;

namespace DALRETEC.Atomic.Core.UnknownStateMachine.States
{
   public class SendBackResults : UnknownState
    {
        public SendBackResults() : base() { }
        public async override Task doTheProcess()
        {
            var debugFileLogger = new Common.Logger.DebugFileLogger();
            debugFileLogger.logFilePath = "lock";

            // Only the first reading's id is used; if Readings is empty, this index access throws,
            // and the state's exception logger handles it.
            var readingId = UnknownStateMachine.ameterReadings.Readings[0].ReadingId;

            // The reading id modulo the pool size picks the sender, so the same id always goes to
            // the same one: for example, id 17 with 4 senders gives 17 % 4 = 1, sender 1.
            var senderId = Convert.ToInt32(readingId % RabbitSender.Senders["ASYNC_BASIC_RESPONSES"].Count);
            debugFileLogger.writeEntry(readingId.ToString() + "before master " + DateTime.Now.ToString());
            // prepareToSendToMaster sets the machine's asyncSentFlag, so a later call logs each
            // reading id.
            await RabbitSender.Senders["ASYNC_BASIC_RESPONSES"][senderId].Send(UnknownStateMachine.prepareToSendToMaster());
        }
        public override String STATE_TAG
        {
            get { return "SendBackResults"; }
        }
        public override BaseState createNextState(String nextState)
        {
            return new EndState();
        }
    }
}
