/*
 * Groups one meter's readings under an id. It holds the meter, its readings, its in-the-middle
 * server records and a dontRelease flag, with no logic of its own.
 */
using Contracts;
using static Contracts.Data_Formats;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Mqtt.Models
{
    public class ASolrifenMeterReadings
    {
        public System.Guid IdMeterReadings { get; set; }

        public bool dontRelease { get; set; }

        public Meter Meter { get; set; }

        public List<SolrifenUriReading> Readings { get; set; }
        public List<ServerInTheMiddleInfo> ServerInTheMiddleInfos { get; set; }
    }
}
