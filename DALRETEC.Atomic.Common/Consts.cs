using System.Collections.Generic;
using System.Configuration;

namespace DALRETEC.Atomic.Common
{
    /// <summary>
    /// Fixed protocol constants plus helpers that read listening ports from appSettings.
    /// </summary>
    public class Consts
    {
        /// <summary>
        /// Since there would be multiple calls from an IMeter to MeterEsb, the service must not terminate the session (i.e. must not close the channel).
        /// This constant is used by Atomic.
        /// </summary>
        public const string PASS_SERVICE_CALLS = "@ABCHeadEndMustPass@ABC";

        public const int InputBufLength = 1000;

        #region THREAD_POOL_NUM
        /// <summary>
        /// The maximum thread that a meter can send data to HE.
        /// </summary>
        public const int THREAD_POOL_NUM_HeadEndHDLCServer = 2;

        /// <summary>
        /// The maximum thread that a meter can send data to HE for coap over UDP
        /// </summary>
        public const int THREAD_POOL_NUM_CoapUdpServer = 1;

        /// <summary>
        /// The maximum thread that a meter can send data to HE for data notification over UDP
        /// </summary>
        public const int THREAD_POOL_NUM_UdpDataNotificationServer = 2;
        #endregion THREAD_POOL_NUM



        /// <summary>
        /// Not const, so it can be changed at run time.
        /// </summary>
        public static int RegisterationTimeInterval = 5000;

        public const string DisconnectString = "Meter has been Disconnected";



        #region Head End Listen HDLC Ports

        //HDLC Stack is going to service [Serial, Tcp and Udp] communication channel types.
        public enum HeadEndListenHDLCPorts
        {
            /// <summary>
            /// 4061 is also the CoapUdpPort value.
            /// </summary>
            PortAfzarAzma = 4061,
            PortNary = 9009
        }

        public enum RFListenPorts
        {
            PortAfzarAzma = 9090
        }

        public enum DataNotificationListenPorts
        {
            PortTFC = 4060
        }

        public enum Solrifen3PhaseDataNotificationListenPorts
        {
            PortSolrifen = 3014
        }

        public enum CoapUdpListening
        {
            CoapUdpPort = 4061
        }

        #endregion Head End Listen HDLC Ports

        #region IMAGE_BLOCK_SIZE      
        /// <summary>
        /// Kept separate from the configurable BlockSize.
        /// </summary>
        public const uint IMAGE_BLOCK_SIZE = 460;
        public const int MAX_RETRY_FOR_BLOCKNUMBER = 2;
        #endregion



        /// <summary>
        /// Returns the nonzero, distinct ports from PortEaa, PortNary and PortTfc in that order; 0
        /// disables a port. A missing key makes int.Parse throw ArgumentNullException.
        /// </summary>
        public virtual List<int> getHeadEndListenDLMSPorts()
        {
            List<int> Headend_listening_Ports_Dlms = new List<int>();

            int portEaa = int.Parse(ConfigurationManager.AppSettings.Get("PortEaa"));

            // The Contains check drops duplicates, so two keys with the same port give one
            // listener.
            if (portEaa != 0 && !Headend_listening_Ports_Dlms.Contains(portEaa))
                Headend_listening_Ports_Dlms.Add(portEaa);

            int portNary = int.Parse(ConfigurationManager.AppSettings.Get("PortNary"));

            if (portNary != 0 && !Headend_listening_Ports_Dlms.Contains(portNary))
                Headend_listening_Ports_Dlms.Add(portNary);

            int portTfc = int.Parse(ConfigurationManager.AppSettings.Get("PortTfc"));

            if (portTfc != 0 && !Headend_listening_Ports_Dlms.Contains(portTfc))
                Headend_listening_Ports_Dlms.Add(portTfc);

            return Headend_listening_Ports_Dlms;
        }

        public virtual List<int> getHeadEndListenDLMSSelriViaPorts()
        {
            List<int> Headend_listening_Ports_Dlms = new List<int>();

            // Reads key "PortLye"; 0 gives an empty list.
            int portphoenix = int.Parse(ConfigurationManager.AppSettings.Get("PortLye"));

            if (portphoenix != 0 && !Headend_listening_Ports_Dlms.Contains(portphoenix))
                Headend_listening_Ports_Dlms.Add(portphoenix);

            return Headend_listening_Ports_Dlms;
        }

        public virtual List<int> getHeadEndListenDLMSSoldaRoPorts()
        {
            List<int> Headend_listening_Ports_Dlms = new List<int>();

            // Reads key "PortHxe"; 0 gives an empty list.
            int portphoenix = int.Parse(ConfigurationManager.AppSettings.Get("PortHxe"));

            if (portphoenix != 0 && !Headend_listening_Ports_Dlms.Contains(portphoenix))
                Headend_listening_Ports_Dlms.Add(portphoenix);

            return Headend_listening_Ports_Dlms;
        }

        public virtual List<int> getSolnevikWaterMeterServerListeningports()
        {
            List<int> servers = new List<int>();

            int portSolnevik = int.Parse(ConfigurationManager.AppSettings.Get("PortSolnevik"));

            if (portSolnevik != 0 && !servers.Contains(portSolnevik))
                servers.Add(portSolnevik);

            return servers;
        }

        public virtual List<int> getSolrifenMeterServerListeningports()
        {
            List<int> servers = new List<int>();

            int portSolrifen = int.Parse(ConfigurationManager.AppSettings.Get("PortSolrifen"));

            if (portSolrifen != 0 && !servers.Contains(portSolrifen))
                servers.Add(portSolrifen);

            return servers;
        }

        public enum AssociationLevel
        {
            /// <summary>
            /// The names are all upper case because the config value is upper-cased before
            /// Enum.Parse.
            /// </summary>
            LOWLEVEL,
            HIGHLEVEL
        }

        public enum DedicatedOrGlobal
        {
            DEDICATED,
            GLOBAL
        }

        /// <summary>
        /// A maximum for async operations has been defined in this section.
        ///Beyond this timeout, MD should not have sent any further messages
        ///if a response has not been received
        /// </summary>
        public static System.TimeSpan AsyncPartialResponseTimeSpan = System.TimeSpan.FromSeconds(30);

        public static byte InternalAsyncRetryAttempt = 10;
        public static byte InternalsyncRetryAttempt = 10;
        public static byte ExternalAsyncRetryAttempt = 10;
        /// <summary>
        /// Zero, while the other three retry counts are 10.
        /// </summary>
        public static byte ExternalsyncRetryAttempt = 0;

        public static int HexLogInterval = 500;

        public const int MAX_SYNC_RESPONSE_WAIT_TIME = 5000;
    }
}
