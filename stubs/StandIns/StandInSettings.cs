// Stand-in settings: what the master stand-in hands out (HeInitializationValues, meter keys), read from standins.json.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Contracts;
using Newtonsoft.Json;

namespace StandIns
{
    public class StandInSettings
    {
        public HeInitializationValues HeInitializationValues { get; set; }

        /// <summary>
        /// Keys by meter name; the entry "default" serves every other meter.
        /// </summary>
        public Dictionary<string, MeterInformation> MeterKeys { get; set; }

        public SolrifenDcuStandIn SolrifenDcu { get; set; }

        /// <summary>
        /// The meter's own keys, else the "default" entry's, else null.
        /// </summary>
        public MeterInformation KeysOf(string meterName)
        {
            MeterInformation keys;
            if (!MeterKeys.TryGetValue(meterName, out keys))
                MeterKeys.TryGetValue("default", out keys);
            return keys;
        }

        /// <summary>
        /// A null mqttBeltemexClient names this machine (its first IPv4 address, as the head-end
        /// finds its own), so the head-end running here starts the MQTT client.
        /// </summary>
        public static StandInSettings Load(string path)
        {
            var settings = JsonConvert.DeserializeObject<StandInSettings>(File.ReadAllText(path));
            if (settings.HeInitializationValues.mqttBeltemexClient == null)
                settings.HeInitializationValues.mqttBeltemexClient = Dns.GetHostEntry(Dns.GetHostName()).AddressList.First(a => a.AddressFamily == AddressFamily.InterNetwork).ToString();
            return settings;
        }
    }
}
