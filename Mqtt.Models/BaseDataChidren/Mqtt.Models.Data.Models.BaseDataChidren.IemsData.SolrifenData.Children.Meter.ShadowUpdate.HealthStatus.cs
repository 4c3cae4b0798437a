/*
 * Holds one device health report read from JSON and turns it into a nested TLV for the XML
 * builder. Deserialization sets the string fields directly, and setting TimeStamp also fills
 * dateTime, which toTlv later writes into slot 1. toTlv copies ClientID, the time and the 37
 * component status strings into a fixed 39-slot structure. It wraps that structure in a one-child
 * array and puts it behind the client id and the health-status code. BaseData.convertToTlvString
 * calls toTlv once and builds the XML from the result.
 */
using Contracts;
using static Contracts.Data_Formats;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace Mqtt.Models.BaseDataChidren
{
    /// <summary>
    /// Inherits JSON loading and XML conversion from BaseData, and overrides only toTlv.
    /// </summary>
    public class HealthStatus : BaseData
    {
        /// <summary>
        /// This must equal the number of slots filled in toTlv, which is indices 0 to 38. A new
        /// field needs this raised and a new slot added.
        /// </summary>
        public const int HEALTH_STATUS_FIELDS_COUNT = 39;
        /// <summary>
        /// Written to both the outer first element and slot 0, and each length is its character
        /// count, so "DCU01" gives 5.
        /// </summary>
        public string ClientID
        { get; set; }

        /// <summary>
        /// In this class only the TimeStamp setter assigns it, and toTlv stores this value, not the
        /// raw string, in slot 1. If a payload carries both dateTime and TimeStamp keys, Newtonsoft
        /// applies them in payload order, so the later key decides the value.
        /// </summary>
        public DateTime dateTime { get; set; }
        /// <summary>
        /// Keeps the raw text so toTlv can use its length for slot 1, so "1700000000" gives length
        /// 10 whatever the DateTime text looks like.
        /// </summary>
        string _TimeStamp;
        /// <summary>
        /// Setting TimeStamp parses it as Unix seconds and also sets dateTime. A null or
        /// non-numeric value throws, including during JSON deserialization. Setting dateTime
        /// directly leaves TimeStamp unchanged.
        /// </summary>
        public string TimeStamp
        {
            get { return _TimeStamp; }
            set
            {
                // Stored before parsing, so if the parse throws, the new text is kept while
                // dateTime keeps its earlier value.
                _TimeStamp = value;
                // double.Parse reads the text under the current culture, so fractional seconds
                // such as "1700000000.5" depend on its decimal separator, while whole seconds such
                // as "1700000000" parse as 1700000000.0.
                dateTime = Utility.UtcUnixTimeStampToLocalDateTime(double.Parse(_TimeStamp));
            }
        }
        /// <summary>
        /// From here each property fills one toTlv slot in declaration order, DataBit at index 2
        /// through RemoteUrl at index 38, so reordering properties does not change the output but
        /// reordering the slot assignments does.
        /// </summary>
        public string DataBit
        { get; set; }
        public string Application
        { get; set; }
        public string Kernel
        { get; set; }
        public string Display
        { get; set; }
        public string Keypad
        { get; set; }
        public string Led
        { get; set; }
        public string RYB
        { get; set; }
        public string GsmDriver
        { get; set; }
        public string DLMS
        { get; set; }
        public string Local_server
        { get; set; }
        public string app_checking_deamon
        { get; set; }
        public string app_downloader
        { get; set; }
        public string cpu_mem_info { get; set; }
        public string create_backup
        { get; set; }
        public string date_time_update { get; set; }
        public string dcu_app_stop
        { get; set; }
        public string default_configuration
        { get; set; }
        public string ethernet_checking
        { get; set; }
        public string get_current_eth0_ip
        { get; set; }
        public string hw_rtc_sync_deamon
        { get; set; }
        public string java_server_restart
        { get; set; }
        public string log_clear
        { get; set; }
        public string network_selection
        { get; set; }
        public string ngrok_monitor
        { get; set; }
        public string ota_downloader
        { get; set; }
        public string ota_status_updator
        { get; set; }
        /// <summary>
        /// The JSON key contains hyphens, which are not valid in a C# name, so it is mapped here.
        /// </summary>
        [JsonProperty(PropertyName = "ppp-wcdma-creator")]
        public string ppp_wcdma_creator
        { get; set; }
        public string rebooting_deamon
        { get; set; }
        public string script_version_reading
        { get; set; }
        public string software_updator
        { get; set; }
        public string time_zoneupdate
        { get; set; }
        public string usb_backup
        { get; set; }
        public string usb_firmware_update
        { get; set; }
        public string wifi_connection_script
        { get; set; }
        public string wifi_signal_strength
        { get; set; }
        public string S99startup_script
        { get; set; }
        /// <summary>
        /// Last slot, index 38, so a field added after it goes to index 39 and needs
        /// HEALTH_STATUS_FIELDS_COUNT raised to 40.
        /// </summary>
        public string RemoteUrl
        { get; set; }

        /// <summary>
        /// Every string property is read with Length, so any null field makes this throw. ClientID
        /// appears twice: once as the outer first element and once as field 0.
        /// </summary>
        public override TLV toTlv()
        {
            var appNameTLV = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(ClientID.Length) , ClientID);
            // The code comes from a shared constant and is sent as text, with its own character
            // count as the length.
            var obisCode = SolrifenObjects.HEALTH_STATUS_OBISCODE;
            var obisCodeTLV = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(obisCode.Length) , obisCode);

            // Slots not assigned below stay null, because a new array of references starts with
            // every element null, so the constant and the assignments must match one to one.
            var fieldsTLV = new Contracts.TLV [HEALTH_STATUS_FIELDS_COUNT];
            fieldsTLV [0] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(ClientID.Length) , ClientID);
            // The length comes from the raw TimeStamp string, but the value is the DateTime.
            // shortValue holds its text in the current culture's format.
            fieldsTLV [1] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(TimeStamp.Length) , dateTime);
            fieldsTLV [1].shortValue = dateTime.ToString();
            // Slots 2 to 38 all follow one pattern: a visible string whose length is its character
            // count and whose value is the property text, so "OK" gives 2 and an empty string
            // gives length 0 rather than an error.
            fieldsTLV [2] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(DataBit.Length) , DataBit);
            fieldsTLV [3] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(Application.Length) , Application);
            fieldsTLV [4] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(Kernel.Length) , Kernel);
            fieldsTLV [5] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(Display.Length) , Display);
            fieldsTLV [6] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(Keypad.Length) , Keypad);
            fieldsTLV [7] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(Led.Length) , Led);
            fieldsTLV [8] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(RYB.Length) , RYB);
            fieldsTLV [9] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(GsmDriver.Length) , GsmDriver);
            fieldsTLV [10] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(DLMS.Length) , DLMS);
            fieldsTLV [11] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(Local_server.Length) , Local_server);
            fieldsTLV [12] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(app_checking_deamon.Length) , app_checking_deamon);
            fieldsTLV [13] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(app_downloader.Length) , app_downloader);
            fieldsTLV [14] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(cpu_mem_info.Length) , cpu_mem_info);
            fieldsTLV [15] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(create_backup.Length) , create_backup);
            fieldsTLV [16] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(date_time_update.Length) , date_time_update);
            fieldsTLV [17] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(dcu_app_stop.Length) , dcu_app_stop);
            fieldsTLV [18] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(default_configuration.Length) , default_configuration);
            fieldsTLV [19] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(ethernet_checking.Length) , ethernet_checking);
            fieldsTLV [20] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(get_current_eth0_ip.Length) , get_current_eth0_ip);
            fieldsTLV [21] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(hw_rtc_sync_deamon.Length) , hw_rtc_sync_deamon);
            fieldsTLV [22] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(java_server_restart.Length) , java_server_restart);
            fieldsTLV [23] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(log_clear.Length) , log_clear);
            fieldsTLV [24] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(network_selection.Length) , network_selection);
            fieldsTLV [25] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(ngrok_monitor.Length) , ngrok_monitor);
            fieldsTLV [26] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(ota_downloader.Length) , ota_downloader);
            fieldsTLV [27] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(ota_status_updator.Length) , ota_status_updator);
            fieldsTLV [28] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(ppp_wcdma_creator.Length) , ppp_wcdma_creator);
            fieldsTLV [29] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(rebooting_deamon.Length) , rebooting_deamon);
            fieldsTLV [30] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(script_version_reading.Length) , script_version_reading);
            fieldsTLV [31] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(software_updator.Length) , software_updator);
            fieldsTLV [32] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(time_zoneupdate.Length) , time_zoneupdate);
            fieldsTLV [33] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(usb_backup.Length) , usb_backup);
            fieldsTLV [34] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(usb_firmware_update.Length) , usb_firmware_update);
            fieldsTLV [35] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(wifi_connection_script.Length) , wifi_connection_script);
            fieldsTLV [36] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(wifi_signal_strength.Length) , wifi_signal_strength);
            fieldsTLV [37] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(S99startup_script.Length) , S99startup_script);
            fieldsTLV [38] = new Contracts.TLV(Contracts.Data_Formats.Data.visible_string , (uint)(RemoteUrl.Length) , RemoteUrl);
            // The count is read from the array, so it equals HEALTH_STATUS_FIELDS_COUNT, which is
            // 39, and the structure's declared child count matches the children it holds.
            var fieldListTLV = new Contracts.TLV(Contracts.Data_Formats.Data.structure , (uint)(fieldsTLV.Count()) , new TlvStruct(fieldsTLV.Count()) { tlvs = fieldsTLV });
            // The field list is wrapped in an array with a single child, in the same shape as
            // RegisterValues.
            var signalWrapper = new Contracts.TLV(Contracts.Data_Formats.Data.array , 1 , new Contracts.TLV [] { fieldListTLV });

            // The outer order is fixed: client id, then the health-status code, then the wrapped
            // field list.
            var mainTLV = new Contracts.TLV(Contracts.Data_Formats.Data.structure ,
                (uint)(3) ,
                new TlvStruct(3) { tlvs = new Contracts.TLV [] { appNameTLV , obisCodeTLV , signalWrapper } });

            // Returns only the TLV, and BaseData.convertToTlvString pairs it with the XML text
            // generated from this same object.
            return mainTLV;
        }




    }
}
