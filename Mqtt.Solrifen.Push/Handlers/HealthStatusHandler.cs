using Contracts;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Servers.SyncingToMaster;
using Hes.Models;
using Mqtt.Models;
using Mqtt.Models.BaseDataChidren;
using MQTTnet;
using MQTTnet.Client;
using Mqtt.Client;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Mqtt.Solrifen.Push.Handlers
{
    /// <summary>
    /// Will syncronize with master <see cref="ISyncToMaster"></see> the data pushed from solrifen
    /// <para>the obis is default to "020200000063"</para> 
    /// <para>the meter is taken from ClientID of the health status data</para>
    /// </summary>
    class HealthStatusHandler : IMqttHandler
    {
        ISyncToMaster syncer;
        public HealthStatusHandler()
        {
            syncer = new EveryEventSync();
        }

        /// <summary>
        /// first fill the HealthStatus class with <see cref="BaseData.fillByJsonString"></see> method
        /// then converts it do tlv object and finallly call <see cref="ISyncToMaster.sync"></see> which is inheritted
        /// by all implementations
        /// </summary>
        /// <param name="mqttApplicationMessage"></param>
        /// <returns></returns>
        public async Task process(MqttApplicationMessage mqttApplicationMessage)
        {
            try
            {

                string payload = Encoding.UTF8.GetString(mqttApplicationMessage.Payload);
                // The payload is read as UTF-8 JSON; ClientID of the parsed status is used as the
                // meter identity.
                HealthStatus data = (HealthStatus)BaseData.fillByJsonString<HealthStatus>(payload);

                var res = data.convertToTlvString();
                // As with shadow updates, health reports always use the fixed code "020200000063"
                // and a local-time timestamp.
                await syncer.sync(default, data.ClientID, DateTime.Now.ToString(), "020200000063", res.Item2, "MQTT");
            }
            catch (Exception)
            {
                // Failures are rethrown unchanged so they stay on the returned Task.
                throw;
            }
        }
    }
}
