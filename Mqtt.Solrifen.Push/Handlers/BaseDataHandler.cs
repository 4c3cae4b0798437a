using Contracts;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Servers.SyncingToMaster;
using Hes.Models;
using Mqtt.Models;
using Mqtt.Models.BaseDataChidren;
using Mqtt.Models.BaseDataChidren.SolrifenPushChildren;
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
    /// <para>
    /// will syncronize with master <see cref="ISyncToMaster"></see> the data pushed from solrifen</para>
    /// <para> the meter is taken from <see cref="SolrifenPushed.meterSerialNo"></see></para>
    /// </summary>
    class BaseDataHandler : IMqttHandler
    {
        ISyncToMaster syncer;
        public BaseDataHandler()
        {
            syncer = new EveryEventSync();
        }

        /// <summary>
        /// first direct parent class <see cref="SolrifenPushed"></see> will fill with <see cref="BaseData.fillByJsonString"></see> 
        /// if <see cref="RegisterCode"></see> is not 636207 all childent data will be fill
        /// otherwise event data <see cref="SolrifenPushedEvent"></see> will be filled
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

                // The payload is parsed twice: first as the common parent to read RegisterCode,
                // then again as the specific child type.
                SolrifenPushed data = (SolrifenPushed)BaseData.fillByJsonString<SolrifenPushed>(payload);
                // The code is compared after uppercasing its logical form, so "0000636207ff" and
                // "0000636207FF" both select the event shape.
                if (CosemModel.ObisToLogical(data.RegisterCode).ToUpper() == "0000636207FF")
                {
                    data = (SolrifenPushedEvent)BaseData.fillByJsonString<SolrifenPushedEvent>(payload);

                }
                else
                {
                    data = (SolrifenPushedData)BaseData.fillByJsonString<SolrifenPushedData>(payload);
                }

                var res = data.convertToTlvString();
                 // The logical form of the register code is sent as the sync key, and the meter
                 // comes from meterSerialNo of the reparsed object.
                 await syncer.sync(default, data.meterSerialNo, DateTime.Now.ToString(), CosemModel.ObisToLogical(data.RegisterCode), res.Item2, "MQTT");

            }
            catch (Exception)
            {
                // Rethrown unchanged so the exception stays on the returned Task.
                throw;
            }
        }
    }
    namespace BaseDataHandlerChildren
    {


        public class DpHandler
        {

            public DpHandler()
            {

            }
        }


        internal class IpHandler
        {
            public IpHandler()
            {

            }
        }


        internal class LsHandler
        {
            public LsHandler()
            {

            }
        }


        internal class MeterEventHandler
        {
            public MeterEventHandler()
            {

            }
        }
    }


}
