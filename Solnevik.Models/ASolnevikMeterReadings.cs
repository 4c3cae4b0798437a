/*
 * Bundles a Meter with its identifier, a dontRelease flag, its per-reading entries and
 * intermediate server details, all as settable properties.
 */
using Contracts;
using System;
using System.Collections.Generic;

namespace Solnevik.Models
{
    public class ASolnevikMeterReadings
    {
        public Guid IdMeterReadings { get; set; }
        public bool dontRelease { get; set; }
        public Meter Meter { get; set; }
        public List<SolnevikUriReading> Readings { get; set; }

        public List<ServerInTheMiddleInfo> ServerInTheMiddleInfos { get; set; }
    }
}
