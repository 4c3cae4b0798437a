/*
 * Creates the RabbitMQ senders and registers their lists under their queue names. It then moves to
 * AllEnginesStarted, the final state, whose specifyNext returns itself and whose process does
 * nothing.
 */
using DALRETEC.Atomic.Common;
using RabbitMq.Sender;

namespace DALRETEC.Atomic.BusinessLogic.HeadEndState.ServerStateChildren
{
    internal class InitializeRabbitMq : ServerState
    {
        public override void process()
        {
            InitializeRabbitSenders();
            InitializeRabbitConsumers();
            base.process();
        }

        private void InitializeRabbitConsumers()
        {
        }

        private void InitializeRabbitSenders()
        {
            // Makes one async response sender per configured count, so a count of 3 gives three,
            // plus a single sender for server communication; each run appends to the shared lists.
            for (int i = 0; i < ConfigurableConsts.RabbitAsyncSendersCount; i++)
            {
                RabbitSender.AsyncResponseSenders.Add(new RabbitSender(ConfigurableConsts.RabbitHost, ConfigurableConsts.RabbitUser, ConfigurableConsts.RabbitPassword, "ASYNC_BASIC_RESPONSES"));
            }
            RabbitSender.CommunicationSenders.Add(new RabbitSender(ConfigurableConsts.RabbitHost, ConfigurableConsts.RabbitUser, ConfigurableConsts.RabbitPassword, "SERVERS_COMMUNICATION"));
            RabbitSender.Senders.Add("ASYNC_BASIC_RESPONSES", RabbitSender.AsyncResponseSenders);
            RabbitSender.Senders.Add("SERVERS_COMMUNICATION", RabbitSender.CommunicationSenders);
        }

        public override ServerState specifyNext()
        {
            return new AllEnginesStarted();
        }
    }
    public class AllEnginesStarted : ServerState
    {
        /// <summary>
        /// Does not call base.process, so Next stays unset; HeadEndServer.initialize stops as soon
        /// as it reaches this type.
        /// </summary>
        public override void process()
        {
        }
        public override ServerState specifyNext()
        {
            return this;
        }
    }
}
