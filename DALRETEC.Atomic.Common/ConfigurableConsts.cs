/*
 * Holds runtime settings as public static fields parsed from the application's appSettings when
 * the class is first used, and lets them be changed while the program runs. Field initializers run
 * once, in declaration order, during type initialization; a missing key or a value that fails to
 * parse there makes type initialization throw, and the type stays unusable for the rest of the
 * process. update writes new values into the executable's config file, refreshes the cached
 * section and has setall reparse the fields. If that reparse fails, update writes the previous
 * values back, refreshes and reparses again. Readers see whatever value a field holds at the
 * moment they read it.
 */
using Contracts;
using System;
using System.Collections.Generic;
using System.Configuration;
using static DALRETEC.Atomic.Common.Consts;

namespace DALRETEC.Atomic.Common
{
    public class ConfigurableConsts
    {
        #region HeadEnd Service

        /// <summary>
        /// Dlms port protocol servers thread to listening
        /// </summary>
        public static int DlmsServerThreads = int.Parse(ConfigurationManager.AppSettings.Get("DlmsServerThreads"));

        /// <summary>
        /// SOLRIFEN Open Protocol servers thread to listening
        /// </summary>
        public static int SolrifenServerThreads = int.Parse(ConfigurationManager.AppSettings.Get("SolrifenServerThreads"));

        /// <summary>
        /// Solnevik Open Protocol servers thread to listening
        /// </summary>
        public static int SolnevikServerThreads = int.Parse(ConfigurationManager.AppSettings.Get("SolnevikServerThreads"));

        /// <summary>
        /// Custom SelriVia Meter Protocol servers thread to listening
        /// </summary>
        public static int CustomSelriViaServerThreads = int.Parse(ConfigurationManager.AppSettings.Get("CustomSelriViaServerThreads"));

        /// <summary>
        /// Custom SoldaRo Meter Protocol servers thread to listening
        /// </summary>
        public static int CustomSoldaRoServerThreads = int.Parse(ConfigurationManager.AppSettings.Get("CustomSoldaRoServerThreads"));

        /// <summary>
        /// Tcp Data Notification Protocol servers thread to listening
        /// </summary>
        public static int TcpDataNotificationServerThreads = int.Parse(ConfigurationManager.AppSettings.Get("TcpDataNotificationServerThreads"));


        public static int SleepSyncHEAndMasterMeters = int.Parse(ConfigurationManager.AppSettings.Get("SleepSyncHEAndMasterMeters"));

        #endregion HeadEnd Service


        #region dlms config

        /// <summary>
        /// int settings go through int.Parse, so each value must be a whole number in int range; no
        /// other range is checked, so zero and negative values are accepted.
        /// </summary>
        public static int ReadTimeOut = int.Parse(ConfigurationManager.AppSettings.Get("ReadTimeOut"));

        /// <summary>
        /// The config value counts seconds, so a setting of 30 becomes a 30-second TimeSpan.
        /// </summary>
        public static TimeSpan MeterResponseTimeOut = TimeSpan.FromSeconds(int.Parse(ConfigurationManager.AppSettings.Get("MeterResponseTimeOut")));

        /// <summary>
        /// Read from the key blockSize; ushort.Parse rejects anything above 65535 with
        /// OverflowException.
        /// </summary>
        public static ushort BlockSize = ushort.Parse(ConfigurationManager.AppSettings.Get("blockSize"));

        public static int ListenerServerSetupTime = int.Parse(ConfigurationManager.AppSettings.Get("ListenerServerSetupTime"));

        /// <summary>
        /// The key is POLLING_TIME, not the field name.
        /// </summary>
        public static int PollingTime = int.Parse(ConfigurationManager.AppSettings.Get("POLLING_TIME"));

        public static int MaxDegreeOfParallelism = int.Parse(ConfigurationManager.AppSettings.Get("MaxDegreeOfParallelism"));

        public static int AsyncResponseTimeSpan = int.Parse(ConfigurationManager.AppSettings.Get("AsyncResponseTimeSpan"));

        /// <summary>
        /// byte.Parse accepts only 0–255, so a larger value throws OverflowException and stops
        /// initialization.
        /// </summary>
        public static byte MaxRetryCountAsync = byte.Parse(ConfigurationManager.AppSettings.Get("MaxRetryCountAsync"));

        public static int GettingCorrectPacketRetryCount = int.Parse(ConfigurationManager.AppSettings.Get("GettingCorrectPacketRetryCount"));

        public static int Step3_4FirmwareUpgradeRetry = int.Parse(ConfigurationManager.AppSettings.Get("Step3_4FirmwareUpgradeRetry"));

        public static TimeSpan MeterIsDisconnectedRetryTimeSpan = TimeSpan.FromSeconds(int.Parse(ConfigurationManager.AppSettings.Get("MeterIsDisconnectedRetryTimeSpan")));

        public static TimeSpan MeterNoAssociationRetryTimeSpan = TimeSpan.FromSeconds(int.Parse(ConfigurationManager.AppSettings.Get("MeterNoAssociationRetryTimeSpan")));

        public static TimeSpan MeterHasErrorRetryTimeSpan = TimeSpan.FromSeconds(int.Parse(ConfigurationManager.AppSettings.Get("MeterHasErrorRetryTimeSpan")));

        /// <summary>
        /// Unlike the TimeSpan settings next to it, this value counts minutes, so 5 gives five
        /// minutes.
        /// </summary>
        public static TimeSpan GarbageCollectorTimeSpan = TimeSpan.FromMinutes(int.Parse(ConfigurationManager.AppSettings.Get("GarbageCollectorTimeSpan")));

        public static int NoInvokeIdTry = int.Parse(ConfigurationManager.AppSettings.Get("NoInvokeIdTry"));

        /// <summary>
        /// bool.Parse accepts only true or false, in any letter case and with surrounding
        /// whitespace; anything else, including 1 or 0, throws.
        /// </summary>
        public static bool HexLogEnabled = bool.Parse(ConfigurationManager.AppSettings.Get("HexLogEnabled"));

        public static bool CipheringEnabled = bool.Parse(ConfigurationManager.AppSettings.Get("CipheringEnabled"));

        public static bool SequentialPushingEnabled = bool.Parse(ConfigurationManager.AppSettings.Get("SequentialPushingEnabled"));

        /// <summary>
        /// String settings are taken as they stand, and a missing key gives null here rather than
        /// an exception.
        /// </summary>
        public static string SERVER_SYSTEM_TITLE = ConfigurationManager.AppSettings.Get("ServerSystemTitle");

        /// <summary>
        /// ToUpper lets the config spell the level in any case, for example highlevel, before the
        /// case-sensitive Enum.Parse matches LOWLEVEL or HIGHLEVEL.
        /// </summary>
        public static AssociationLevel associationLevel = (AssociationLevel)Enum.Parse(typeof(AssociationLevel), ConfigurationManager.AppSettings.Get("AssociationLevel").ToUpper());

        public static DedicatedOrGlobal dedicatedOrGlobal = (DedicatedOrGlobal)Enum.Parse(typeof(DedicatedOrGlobal), ConfigurationManager.AppSettings.Get("DedicatedOrGlobal").ToUpper());

        public static string MasterUsername = ConfigurationManager.AppSettings.Get("MasterUsername");

        public static string MasterPassword = ConfigurationManager.AppSettings.Get("MasterPassword");

        public static string AtomicUsername = ConfigurationManager.AppSettings.Get("AtomicUsername");

        public static string AtomicPassword = ConfigurationManager.AppSettings.Get("AtomicPassword");

        public static bool ActionForTFC = bool.Parse(ConfigurationManager.AppSettings.Get("ActionForTFC"));

        public static bool PublicAssociationLogEnabled = bool.Parse(ConfigurationManager.AppSettings.Get("PublicAssociationLogEnabled"));

        public static bool RfMakeAssociationEachTime = bool.Parse(ConfigurationManager.AppSettings.Get("RfMakeAssociationEachTime"));

        public static byte SoldaRoHeartBitElaspsedTime = byte.Parse(ConfigurationManager.AppSettings.Get("SoldaRoHeartBitElaspsedTime"));

        #endregion

        #region Rabbit atomic settings
        /// <summary>
        /// setall rereads the Rabbit settings too, so update can change these fields.
        /// </summary>
        public static string RabbitHost = ConfigurationManager.AppSettings.Get("RabbitHost");
        public static string RabbitUser = ConfigurationManager.AppSettings.Get("RabbitUser");
        public static string RabbitPassword = ConfigurationManager.AppSettings.Get("RabbitPassword");
        public static int RabbitAsyncSendersCount = int.Parse(ConfigurationManager.AppSettings.Get("RabbitAsyncSendersCount"));
        public static int RabbitRequestHeartbitTime = int.Parse(ConfigurationManager.AppSettings.Get("RabbitRequestHeartbitTime"));
        #endregion

        /// <summary>
        /// Each input key must already exist in appSettings; the Settings indexer returns null for
        /// an unknown key, so the first loop throws on it before anything is written or saved.
        /// </summary>
        public static bool update(List<ConfigKeyValue> input)
        {

            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            // Snapshots the current value of every key being changed before the first write, so a
            // key repeated in input still rolls back to its value in the file.
            List<ConfigKeyValue> configKeyValues = new List<ConfigKeyValue>();
            foreach (var kv in input)
            {
                configKeyValues.Add(new ConfigKeyValue { key = kv.key, val = config.AppSettings.Settings[kv.key].Value });
            }

            foreach (var kv in input)
            {
                config.AppSettings.Settings[kv.key].Value = kv.val;
            }

            // Modified mode saves only the changed settings to the executable's config file.
            config.Save(ConfigurationSaveMode.Modified);

            // Without this refresh, ConfigurationManager.AppSettings would keep serving the cached
            // section, and setall would reparse the old values.
            ConfigurationManager.RefreshSection("appSettings");

            // setall returns false at the first value that fails to parse, and fields assigned
            // before that point already hold their new values until the rollback below reparses
            // them.
            bool ret = setall();

            if (!ret)
            {
                // Restores each snapshot value, then saves, refreshes and reparses so the fields
                // follow the restored file; the result of this second setall is not checked, and
                // update returns false either way.
                foreach (var kv in configKeyValues)
                {
                    config.AppSettings.Settings[kv.key].Value = kv.val;
                }

                config.Save(ConfigurationSaveMode.Modified);

                ConfigurationManager.RefreshSection("appSettings");
                setall();

                return false;
            }
            else
                return true;

        }
        /// <summary>
        /// Assigns the fields directly, one by one, inside a single try, so a failure leaves
        /// earlier fields updated and later ones unchanged; any exception, including int.Parse on a
        /// missing key, becomes false.
        /// </summary>
        private static bool setall()
        {
            try
            {
                // SolrifenServerThreads and SolnevikServerThreads are not reloaded here, so changes to them
                // take effect only after a restart.
                DlmsServerThreads = int.Parse(ConfigurationManager.AppSettings.Get("DlmsServerThreads"));
                CustomSelriViaServerThreads = int.Parse(ConfigurationManager.AppSettings.Get("CustomSelriViaServerThreads"));
                CustomSoldaRoServerThreads = int.Parse(ConfigurationManager.AppSettings.Get("CustomSoldaRoServerThreads"));
                TcpDataNotificationServerThreads = int.Parse(ConfigurationManager.AppSettings.Get("TcpDataNotificationServerThreads"));
                SleepSyncHEAndMasterMeters = int.Parse(ConfigurationManager.AppSettings.Get("SleepSyncHEAndMasterMeters"));
                associationLevel = (AssociationLevel)Enum.Parse(typeof(AssociationLevel), ConfigurationManager.AppSettings.Get("AssociationLevel").ToUpper());
                ReadTimeOut = int.Parse(ConfigurationManager.AppSettings.Get("ReadTimeOut"));
                MeterResponseTimeOut = TimeSpan.FromSeconds(int.Parse(ConfigurationManager.AppSettings.Get("MeterResponseTimeOut")));
                BlockSize = ushort.Parse(ConfigurationManager.AppSettings.Get("blockSize"));
                ListenerServerSetupTime = int.Parse(ConfigurationManager.AppSettings.Get("ListenerServerSetupTime"));
                PollingTime = int.Parse(ConfigurationManager.AppSettings.Get("POLLING_TIME"));
                MaxDegreeOfParallelism = int.Parse(ConfigurationManager.AppSettings.Get("MaxDegreeOfParallelism"));
                AsyncResponseTimeSpan = int.Parse(ConfigurationManager.AppSettings.Get("AsyncResponseTimeSpan"));
                MaxRetryCountAsync = byte.Parse(ConfigurationManager.AppSettings.Get("MaxRetryCountAsync"));
                GettingCorrectPacketRetryCount = int.Parse(ConfigurationManager.AppSettings.Get("GettingCorrectPacketRetryCount"));
                Step3_4FirmwareUpgradeRetry = int.Parse(ConfigurationManager.AppSettings.Get("Step3_4FirmwareUpgradeRetry"));
                MeterIsDisconnectedRetryTimeSpan = TimeSpan.FromSeconds(int.Parse(ConfigurationManager.AppSettings.Get("MeterIsDisconnectedRetryTimeSpan")));
                MeterNoAssociationRetryTimeSpan = TimeSpan.FromSeconds(int.Parse(ConfigurationManager.AppSettings.Get("MeterNoAssociationRetryTimeSpan")));
                MeterHasErrorRetryTimeSpan = TimeSpan.FromSeconds(int.Parse(ConfigurationManager.AppSettings.Get("MeterHasErrorRetryTimeSpan")));
                GarbageCollectorTimeSpan = TimeSpan.FromMinutes(int.Parse(ConfigurationManager.AppSettings.Get("GarbageCollectorTimeSpan")));
                NoInvokeIdTry = int.Parse(ConfigurationManager.AppSettings.Get("NoInvokeIdTry"));
                HexLogEnabled = bool.Parse(ConfigurationManager.AppSettings.Get("HexLogEnabled"));
                CipheringEnabled = bool.Parse(ConfigurationManager.AppSettings.Get("CipheringEnabled"));
                SequentialPushingEnabled = bool.Parse(ConfigurationManager.AppSettings.Get("SequentialPushingEnabled"));
                SERVER_SYSTEM_TITLE = ConfigurationManager.AppSettings.Get("ServerSystemTitle");
                dedicatedOrGlobal = (DedicatedOrGlobal)Enum.Parse(typeof(DedicatedOrGlobal), ConfigurationManager.AppSettings.Get("DedicatedOrGlobal").ToUpper());
                MasterUsername = ConfigurationManager.AppSettings.Get("MasterUsername");
                MasterPassword = ConfigurationManager.AppSettings.Get("MasterPassword");
                AtomicUsername = ConfigurationManager.AppSettings.Get("AtomicUsername");
                AtomicPassword = ConfigurationManager.AppSettings.Get("AtomicPassword");
                ActionForTFC = bool.Parse(ConfigurationManager.AppSettings.Get("ActionForTFC"));
                PublicAssociationLogEnabled = bool.Parse(ConfigurationManager.AppSettings.Get("PublicAssociationLogEnabled"));
                RfMakeAssociationEachTime = bool.Parse(ConfigurationManager.AppSettings.Get("RfMakeAssociationEachTime"));
                SoldaRoHeartBitElaspsedTime = byte.Parse(ConfigurationManager.AppSettings.Get("SoldaRoHeartBitElaspsedTime"));
                RabbitHost = ConfigurationManager.AppSettings.Get("RabbitHost");
                RabbitUser = ConfigurationManager.AppSettings.Get("RabbitUser");
                RabbitPassword = ConfigurationManager.AppSettings.Get("RabbitPassword");
                RabbitAsyncSendersCount = int.Parse(ConfigurationManager.AppSettings.Get("RabbitAsyncSendersCount"));
                RabbitRequestHeartbitTime = int.Parse(ConfigurationManager.AppSettings.Get("RabbitRequestHeartbitTime"));

                return true;
            }
            catch (Exception )
            {
                return false;
            }
        }
    }
}
