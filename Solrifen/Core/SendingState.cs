using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Contracts;
using DALRETEC.Atomic.Common;
using Hes.Models;
using Mqtt.Models;
using Mqtt.Models.BaseDataChidren;
using Mqtt.Models.BaseDataChidren.SolrifenPushChildren;
using Mqtt.Models.Components;

namespace Solrifen.Core
{
    /// <summary>
    /// Sends each reading to the meter over MQTT, one at a time, and fills its value or quality
    /// from the answer. A reading that fails gets an error quality and the rest still go.
    /// </summary>
    public class SendingState : SolrifenState
    {
        /// <summary>
        /// Request topic of each object the meter answers on demand, under the meter's name
        /// (meterName/topic); the answer is expected on the same topic with "_response" added.
        /// </summary>
        private static readonly Dictionary<string, string> requestTopics = new Dictionary<string, string>()
        {
            { SolrifenObjects.connstat_cloud_OBISCODE, "connstat_cloud" },
            { SolrifenObjects.Shadow_update_cloud, "shadow_update_cloud" },
            { SolrifenObjects.SOLRIFEN_TIME, "on_demand_time_update" },
            { SolrifenObjects.On_demand_ip_query_OBISCODE, "on_demand_ip_query" },
            { SolrifenObjects.On_demand_bill_query_OBISCODE, "on_demand_bill_query" },
            { SolrifenObjects.LSP_OBISCODE, "on_demand_lsp_query" },
            { SolrifenObjects.DP_OBISCODE, "on_demand_dp_query" },
            { SolrifenObjects.SOLRIFEN_EVENT_OBISCODE, "on_demand_event_query" },
        };

        /// <summary>
        /// All readings share one deadline: the request's TimeOutMinutes, or the configured meter
        /// response time-out when the request gives none.
        /// </summary>
        public override async Task doTheProcess()
        {
            Meter meter = solrifenStateMachine.aMeterReadings.Meter;
            DateTime deadline = DateTime.Now + (solrifenStateMachine.TimeOutMinutes > 0 ? TimeSpan.FromMinutes(solrifenStateMachine.TimeOutMinutes) : ConfigurableConsts.MeterResponseTimeOut);
            foreach (SolrifenUriReading uriReading in solrifenStateMachine.aMeterReadings.Readings)
            {
                try
                {
                    string logicalName = uriReading.reading.capture_Definition.logical_name.ToUpper();
                    if (!requestTopics.ContainsKey(logicalName))
                    {
                        readingError(uriReading.reading, new ReadingQuality(Errors.UNKNOWN_SOLRIFEN_OBJECT, SystemIdentifierCode.SolrifenVee));
                        continue;
                    }
                    // Every request but the shadow update names the meter by its RF MAC id.
                    if (logicalName != SolrifenObjects.Shadow_update_cloud && string.IsNullOrEmpty(meter.MacId))
                    {
                        readingError(uriReading.reading, new ReadingQuality(Errors.EMPTY_RF_MAC_ID, SystemIdentifierCode.SolrifenVee));
                        continue;
                    }
                    uriReading.requestUri = requestTopics[logicalName];
                    uriReading.responseUri = uriReading.requestUri + "_response";
                    uriReading.requestPayload = makeRequestPayload(logicalName, uriReading.reading, meter.MacId);
                    uriReading.responsePayload = await SolrifenMqttServer.Instance.sendAndReceiveAsync(meter.Name, uriReading.requestUri, uriReading.responseUri, uriReading.requestPayload, deadline - DateTime.Now);
                    if (uriReading.responsePayload == null)
                        readingError(uriReading.reading, new ReadingQuality(Errors.METER_RESPOSNE_TIME_OUT, SystemIdentifierCode.SolrifenVee));
                    else
                        setOutput(logicalName, uriReading, meter.MacId);
                }
                catch (Exception e)
                {
                    readingError(uriReading.reading, new ReadingQuality(Errors.DATA_TRANSFERING_ERROR, e.Message, SystemIdentifierCode.SolrifenVee));
                }
            }
        }

        /// <summary>
        /// The shadow update sends the reading's value as it is; a reading with a range asks for
        /// history between its from and to values; any other sends the value (if any) as Status.
        /// </summary>
        private string makeRequestPayload(string logicalName, Reading reading, string macId)
        {
            if (logicalName == SolrifenObjects.Shadow_update_cloud)
                return reading.Value;
            if (reading.range_Descriptor != null)
                return new SolrifenMetersHistoricalInput()
                {
                    rf_dlms = new Rf_Historical_Dlms() { MacId = macId, Reqid = reading.ReadingId.ToString(), Start_timestamp = reading.range_Descriptor.from_Value, End_timestamp = reading.range_Descriptor.to_Value }
                }.toJsonString();
            return new SolrifenMetersInput()
            {
                rf_dlms = new Rf_Dlms() { MacId = macId, Status = reading.Value, Reqid = reading.ReadingId.ToString() }
            }.toJsonString();
        }

        /// <summary>
        /// Sets and actions get the quality the answer's model gives; reads get the pulled values
        /// as TLV text, the form pushed data is sent to the master in, or the meter's error.
        /// </summary>
        private void setOutput(string logicalName, SolrifenUriReading uriReading, string macId)
        {
            Reading reading = uriReading.reading;
            string payload = uriReading.responsePayload;
            switch (logicalName)
            {
                case SolrifenObjects.connstat_cloud_OBISCODE:
                    readingError(reading, ((SolrifenConnectDisconnectOutput)BaseData.fillByJsonString<SolrifenConnectDisconnectOutput>(payload)).GetReadingQuality(macId, reading.Value));
                    break;
                case SolrifenObjects.Shadow_update_cloud:
                    readingError(reading, ShadowUpdate.GetReadingQuality(((ShadowUpdate)BaseData.fillByJsonString<ShadowUpdate>(payload)).devices.rf_dlms, uriReading.requestPayload));
                    break;
                case SolrifenObjects.SOLRIFEN_TIME:
                    readingError(reading, ((SolrifenOnDemandTimeUpdateResponseOutput)BaseData.fillByJsonString<SolrifenOnDemandTimeUpdateResponseOutput>(payload)).GetReadingQuality(macId));
                    break;
                default:
                    var pulled = (SolrifenPulledData)BaseData.fillByJsonString<SolrifenPulledData>(payload);
                    if (pulled.error != null && pulled.error.Length > 0)
                        readingError(reading, new ReadingQuality(new Contracts.Error(int.Parse(pulled.error[0].errorCode), pulled.error[0].errorMessage), SystemIdentifierCode.SolrifenVee));
                    else if (logicalName == SolrifenObjects.SOLRIFEN_EVENT_OBISCODE)
                        reading.Value = BaseData.jsonStringToTlv<SolrifenPushedEvent>(payload).Item2;
                    else
                        reading.Value = BaseData.jsonStringToTlv<SolrifenPushedData>(payload).Item2;
                    break;
            }
        }

        public override BaseState createNextState(string nextState)
        {
            return asyncFlag ? new SendBackResults() : null;
        }

        public override string STATE_TAG => nameof(SendingState);
    }
}
