/*
 * RF DLMS entries as they appear in requests and replies. JsonProperty Order places MacId and
 * Status first, then Reqid, then the historical start and end timestamps, across both classes.
 */
using DALRETEC.Atomic.Common;
using Contracts;
using Newtonsoft.Json;
using static Contracts.Data_Formats;

namespace Mqtt.Models.Components
{
    public class Rf_Dlms
    {
        [JsonProperty(Order = -2)]
        public string MacId
        { get; set; }
        [JsonProperty(Order = -1)]
        public string Status
        { get; set; }
        [JsonProperty(Order = 1)]
        public string Reqid
        { get; set; }
    }

    public class Rf_Historical_Dlms : Rf_Dlms
    {
        [JsonProperty(Order = 2)]
        public string Start_timestamp
        { get; set; }
        [JsonProperty(Order = 3)]
        public string End_timestamp
        { get; set; }
    }
}
