namespace Contracts
{
    /// <summary>
    /// Events the front-end sends to the head-end through notifyBeltemex.
    /// </summary>
    public class FEP2BELTEMEX
    {
        /// <summary>
        /// Each event is sent as its own name.
        /// </summary>
        public static class eFep2BeltemexCommands
        {
            public const string MASTER_IS_UP = "MASTER_IS_UP";
            public const string MQTT_SERVER_IS_UP = "MQTT_SERVER_IS_UP";
            public const string LOGGER_IS_UP = "LOGGER_IS_UP";
        }
    }
}
