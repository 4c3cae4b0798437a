/*
 * Plain models that Newtonsoft.Json binds to the shadow JSON by property name. Every value is kept
 * as text. DcuMetersRegisteredListInput is the request shape that ShadowUpdate.GetReadingQuality
 * parses. The ShadowUpdateComposites types nest inside ShadowUpdate as its cloud, vpn, network and
 * devices properties. Besides the two toTlv overrides there is no logic here, so a renamed
 * property changes the JSON key it reads and writes.
 */
using Contracts;
using static Contracts.Data_Formats;
using Newtonsoft.Json;

using System;
using Mqtt.Models.BaseDataChidren.ShadowUpdateComposites;

namespace Mqtt.Models.BaseDataChidren
{
    /// <summary>
    /// Wraps only the rf_dlms list, so a parsed request keeps just the RF DLMS meters.
    /// </summary>
    public class DcuMetersRegisteredListInput : BaseData
    {
        public Rf_Dlms_Shadow_Update [] rf_dlms
        { get; set; }

        public override TLV toTlv()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// One RF DLMS meter entry. It is used both in the request list and in Devices.rf_dlms.
    /// </summary>
    public class Rf_Dlms_Shadow_Update

    {

        public string security_lvl
        { get; set; }

        public string password
        {get; set; }

        public string baudrate
        { get; set; }

        public string port
        { get; set; }

        /// <summary>
        /// The only member GetReadingQuality compares. Two entries with equal physical_id count as
        /// the same meter.
        /// </summary>
        public string physical_id
        { get; set; }

        public string logical_id
        { get; set; }

        public string polling
        { get; set; }

        public string meter_type
        { get; set; }

        public string manufacture_id
        { get; set; }

        public string serial_no
        { get; set; }

        public string client_id
        { get; set; }
    }


}
namespace Mqtt.Models.BaseDataChidren.ShadowUpdateComposites
{
    /// <summary>
    /// Groups the GSM, Wi-Fi and Ethernet settings. Each one is an optional nested object.
    /// </summary>
    public class Network
    {
        public Gsm gsm
        { get; set; }
        public Wifi wifi
        { get; set; }
        public Eth eth
        { get; set; }
    }

    public class Gsm
    {
        public string selection
        { get; set; }
        public string port
        { get; set; }
        public string apn
        { get; set; }
    }

    public class Wifi
    {
        public string password
        { get; set; }
        public string selection
        { get; set; }
        public string netmask
        { get; set; }
        public string ip
        { get; set; }
        public string ssid
        { get; set; }
        public string gateway
        { get; set; }
    }

    public class Eth
    {
        public string mode
        { get; set; }
        public string selection
        { get; set; }
        public string netmask
        { get; set; }
        public string ip
        { get; set; }
        public string gateway
        { get; set; }
    }

    /// <summary>
    /// ShadowUpdate.toTlv reads mqtt.topic from here.
    /// </summary>
    public class Cloud
    {
        public Mqtt mqtt
        { get; set; }
        public User user
        { get; set; }
    }

    public class Mqtt
    {
        public string selection
        { get; set; }
        public string ping
        { get; set; }
        public string topic
        { get; set; }
        public string url
        { get; set; }
    }

    /// <summary>
    /// Has the same four text members as the Mqtt settings class but is bound under the user key.
    /// </summary>
    public class User
    {
        public string selection
        { get; set; }
        public string ping
        { get; set; }
        public string topic
        { get; set; }
        public string url
        { get; set; }
    }

    public class Vpn
    {
        public string password
        { get; set; }
        public string selection
        { get; set; }
        public string gateway
        { get; set; }
        public string username
        { get; set; }
    }

    /// <summary>
    /// Apart from rf_dlms, the element types here are the empty Components classes. Their JSON
    /// content binds to nothing, so each entry comes back as an empty object and only the count of
    /// entries survives.
    /// </summary>
    public class Devices
    {

        public Components.Modbus_Tcp [] modbus_tcp
        { get; set; }
        public Components.Rf_B [] rf_b
        { get; set; }
        public Components.Modbus_Rtu [] modbus_rtu
        { get; set; }
        public Components.Rf_A [] rf_a
        { get; set; }
        public Rf_Dlms_Shadow_Update [] rf_dlms
        { get; set; }
        public Components.Plcc [] plcc
        { get; set; }
        public Components.Rs485_Dlms [] rs485_dlms
        { get; set; }
        public Components.Plcc_Custom [] plcc_custom
        { get; set; }
    }

}
