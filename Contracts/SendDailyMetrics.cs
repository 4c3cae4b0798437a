/*
 * Serializable daily report for one meter point. It holds identification, mode, version and status
 * text, two battery values, diagnostic status, send and receive times, and a list of MetricList
 * entries. Each entry has a measure date, volume indices, gas temperature and last-hour
 * consumption. Every field, dates and numbers included, is a string, so parsing and formatting are
 * left to whoever produces or reads the report.
 */
using Contracts;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Contracts
{
    [DataContract]
    public class SendDailyMetrics
    {
        [DataMember]
        public string MeterPointIdentifier { get; set; }

        [DataMember]
        public string Logical { get; set; }

        [DataMember]
        public string Mode { get; set; }

        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public string MeterStatus { get; set; }

        [DataMember]
        public string ValueStatus { get; set; }

        [DataMember]
        public string SendDatetime { get; set; }

        [DataMember]
        public string Battery1 { get; set; }

        [DataMember]
        public string Battery2 { get; set; }

        [DataMember]
        public string CurrentDiagnosticStatus { get; set; }

        [DataMember]
        public string BELTEMEXRecieveDateTime { get; set; }


        /// <summary>
        /// No constructor creates this list, so it is null until assigned.
        /// </summary>
        [DataMember]
        public List<MetricList> MetricLists { get; set; }
    }

    [DataContract]
    public class MetricList
    {

        /// <summary>
        /// A string like every other metric field, so its date format is whatever the producer
        /// writes.
        /// </summary>
        [DataMember]
        public string MeasureDate { get; set; }

        [DataMember]
        public string IndexOfCompensatedVolume { get; set; }

        [DataMember]
        public string IndexOfCompensatedVolumeUnderAlarm { get; set; }

        [DataMember]
        public string GazTemperature { get; set; }

        [DataMember]
        public string LastHourConsumption { get; set; }
    }
}
