/*
 * The base class for MQTT models. fillByJsonString builds a model from JSON, and toJsonString
 * writes it back. convertToTlvString runs toTlv and renders the TLV as XML text with TlvToXml,
 * returning both. jsonStringToTlv chains the parse and the conversion.
 */
using Contracts;
using static Contracts.Data_Formats;
using Newtonsoft.Json;
using ParsersAndDecoders;
using System;

namespace Mqtt.Models
{
    public abstract class BaseData
    {

        //IMporantnt TLV that is inside Methis,, is a Structure within which there are resonsible 2 other TLV (Array and Struct)
        public abstract TLV toTlv();

        public static Tuple<TLV , string> jsonStringToTlv<T> (string jsonPayload) where T : BaseData
        {
            var solrifenPulledData = fillByJsonString<T>(jsonPayload);
            return solrifenPulledData.convertToTlvString();

        }

        public static BaseData fillByJsonString<T>(string jsonPayload) where T : BaseData
        {
            var resultData = JsonConvert.DeserializeObject<T>(jsonPayload);
            return resultData as BaseData;
        }
        public virtual string toJsonString()
        {
            return JsonConvert.SerializeObject(this);
        }
        public Tuple<TLV, string> convertToTlvString()
        {
            var tlvObject = toTlv();
            ParsersAndDecoders.TlvToXml receiver = new TlvToXml();

            // MakeDataXml must load the TLV before genreate produces the text.
            receiver.MakeDataXml(tlvObject);
            var tlvString = receiver.genreate();
            return new Tuple<TLV, string>(tlvObject, tlvString);
        }
    }
}
