using Contracts;
using Hes.Models;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Servers.SyncingToMaster;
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
    /// Will syncronize with master <see cref="ISyncToMaster"></see> the data pushed from solrifen (this means that it update corresponding records)
    /// <para>the topic in <see cref="Mqtt.Models.BaseDataChidren.ShadowUpdate.cloud"></see> is used as the target of the data</para>
    /// </summary>
    public class ShadowUpdateInitHandler : IMqttHandler
    {        
        ISyncToMaster syncer;
        public ShadowUpdateInitHandler()
        {
            syncer = new EveryEventSync();
        }

        /// <summary>
        /// first fill the ShadowUpdate class with <see cref="BaseData.fillByJsonString"></see> method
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

                // The payload is read as UTF-8 JSON; the target meter is the MQTT topic carried
                // inside the message, not the topic it arrived on.
                ShadowUpdate data = (ShadowUpdate)BaseData.fillByJsonString<ShadowUpdate>(payload);
                var res = data.convertToTlvString();
                // The register code is fixed to "020200000063" for every shadow update, and the
                // timestamp is local time as formatted by the current culture.
                await syncer.sync(default, data.cloud.mqtt.topic, DateTime.Now.ToString(), "020200000063", res.Item2, "MQTT");
            }
            catch (Exception)
            {
                // Errors are rethrown to the caller unchanged; this handler does no recovery of
                // its own.
                throw;
            }
        }
    }

}
