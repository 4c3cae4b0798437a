/*
 * ShadowUpdate holds a device's shadow settings (cloud, VPN, network, devices and link values) and
 * packs itself as a TLV structure with three elements: the MQTT topic, the fixed name
 * "ShadowUpdate", and its own JSON text. The static GetReadingQuality checks a reply's meter list
 * against the request that produced it. It parses the request JSON into
 * DcuMetersRegisteredListInput and compares the physical_id values on both sides.
 */
using System.Linq;
using Contracts;
using DALRETEC.Atomic.Common;
using static Contracts.Data_Formats;
using Mqtt.Models.BaseDataChidren.ShadowUpdateComposites;

namespace Mqtt.Models.BaseDataChidren
{
    public class ShadowUpdate : BaseData
    {
        public Cloud cloud { get; set; }
        public Vpn vpn { get; set; }
        public string rf_communication { get; set; }
        public Devices devices { get; set; }
        public string mac_address { get; set; }
        public string plcc_communication { get; set; }
        public Network network { get; set; }

        public override TLV toTlv()
        {
            // The topic is read straight from cloud.mqtt, so cloud and cloud.mqtt must be set
            // before toTlv is called.
            var appNameTLV = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string, (uint)(cloud.mqtt.topic.Length), cloud.mqtt.topic);
            var mqttDevName = "ShadowUpdate";
            var deviceMacTLV = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string, (uint)(mqttDevName.Length), mqttDevName);
            // toJsonString serializes every public property, so the topic also appears inside this
            // payload.
            var payloadString = toJsonString();

            var infoTLV = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string, (uint)(payloadString.Length), payloadString);

            // The length 3, the TlvStruct(3) capacity and the three-element array must change
            // together.
            var mainTLV = new Contracts.TLV(Contracts.Data_Formats.Data.structure,
                (uint)(3),
                new Contracts.TlvStruct(3)
                {
                    tlvs = new Contracts.TLV[] { appNameTLV, deviceMacTLV, infoTLV }
                }); ;

            return mainTLV;
        }

        /// <summary>
        /// Compares physical_id sets in both directions, ignoring order and duplicates. For
        /// example, request {A,B} and reply {B,A,A} give Success, while {A} against {A,C} gives
        /// failure. Both results are tagged SolrifenVee.
        /// </summary>
        public static Contracts.ReadingQuality GetReadingQuality(Rf_Dlms_Shadow_Update [] response,string requestPayload)
        {
            // fillByJsonString returns BaseData, so the result is cast back to the concrete type.
            var requestMeterSet= (DcuMetersRegisteredListInput)BaseData.fillByJsonString<DcuMetersRegisteredListInput>(requestPayload);

            var requestList = requestMeterSet.rf_dlms.Select(s => s.physical_id).ToList();
            var responseList = response.Select(s => s.physical_id).ToList();
           // Except works as a set difference and drops duplicates, which is why order and repeats
           // have no effect.
           var missingFroms= requestList.Except(responseList);
            var unexpectedMissingFroms = responseList.Except(requestList);
            bool situationIsUndesirable = missingFroms.Any() || unexpectedMissingFroms.Any() ;
            if (situationIsUndesirable)
            {
                return new Contracts.ReadingQuality(new Contracts.Error(Enums.Action_Result.other_reason.ToString()) , SystemIdentifierCode.SolrifenVee);
            }

            return new Contracts.ReadingQuality(new Contracts.Error(Enums.Action_Result.success.ToString()) , SystemIdentifierCode.SolrifenVee);
        }
    }
}
