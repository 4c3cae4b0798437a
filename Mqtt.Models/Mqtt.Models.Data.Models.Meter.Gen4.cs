namespace Mqtt.Models
{
    /// <summary>
    /// OBIS codes are 12 upper-case hex characters, compared against the upper-cased ObisToLogical
    /// output in RegisterValue.
    /// </summary>
    public class SolrifenObjects
    {
        public const string On_demand_ip_query_OBISCODE = "01005E5B00FF";
        public const string On_demand_bill_query_OBISCODE = "0100620100FF";

        public const string connstat_cloud_OBISCODE = "000060030AFF";

        public const string HEALTH_STATUS_OBISCODE = "020200000063";

        public const string SOLRIFEN_EVENT_OBISCODE = "0000636207FF";
        public const string SOLRIFEN_TIME = "0000010000FF";
        /// <summary>
        /// This value is a plain name, not an OBIS code.
        /// </summary>
        public const string Shadow_update_cloud = "SHADOW_UPDATE_CLOUD";

        //They Remark that Current profile is named "load survery profile"
        //Oddly enough ,mplementing the "Get profile data By Datetime"
        //Is not possible.Parallel research has not come up with anohter way
        //To get profile capture obe with date timestamp , so doing current profile
        public const string LSP_OBISCODE = "0100630100FF";
        public const string DP_OBISCODE = "0100630200FF";
    }
}
