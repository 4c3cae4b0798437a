// Stand-in settings: what the master stand-in hands out (HeInitializationValues, meter keys), read from standins.json.
using System.Collections.Generic;
using System.IO;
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

        public static StandInSettings Load(string path)
        {
            return JsonConvert.DeserializeObject<StandInSettings>(File.ReadAllText(path));
        }
    }
}
