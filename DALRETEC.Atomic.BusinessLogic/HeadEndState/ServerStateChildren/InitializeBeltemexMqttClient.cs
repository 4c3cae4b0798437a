using DALRETEC.Atomic.BusinessLogic.Server;
using DALRETEC.Atomic.Common;
using Solrifen.Core;
using Mqtt.Solrifen.Push;

namespace DALRETEC.Atomic.BusinessLogic.HeadEndState.ServerStateChildren
{
    /// <summary>
    /// Starts MQTT only when the configured client matches one of this host's IPs. The IP is
    /// upper-cased, so mqttBeltemexClient must be upper case to match.
    /// </summary>
    class InitializeBeltemexMqttClient : ServerState
    {
        public override void process()
        {
            if (HeadEndServer.Instance.heInitializationValues.mqttEnabled)
            {
                foreach (string ip in IpManipulations.Instance.AllIpAddresses)
                {
                    if (ip.ToUpper() == HeadEndServer.Instance.heInitializationValues.mqttBeltemexClient)
                    {
                        SolrifenMqttServer.Instance.mqttServer = HeadEndServer.Instance.heInitializationValues.mqttServer;
                        SolrifenMqttServer.Instance.mqttServerPort = HeadEndServer.Instance.heInitializationValues.mqttServerPort;
                        MqttEngine.Instance.start(SolrifenMqttServer.Instance.mqttServer, SolrifenMqttServer.Instance.mqttServerPort);
                        // Stops after the first match so the engine starts at most once.
                        break;
                    }
                }
            }

            base.process();
        }
        public override ServerState specifyNext()
        {
            return new InitializeRabbitMq();
        }
    }
}
