/*
 * Fetches a meter's key material from the master service and turns it into key objects and
 * password bytes. The static fetch methods open a MasterServices client, call it, close it, store
 * the returned MeterInformation and set informationGotFromMaster. SetMeterKeys then converts a
 * MeterInformation's hex strings into GlobalKey and DedicatedKey objects and its LLS password into
 * bytes, and sets informationSetForMeter. asciiOrHexLls has to be chosen before SetMeterKeys runs,
 * because it decides how the password string is read. Every method logs a failure through one
 * static logger and rethrows it as a plain Exception with a fixed message prefix.
 */
using Contracts;
using static DALRETEC.Atomic.Ciphering.Model.EnumsKeyManagement;
using DALRETEC.Atomic.Ciphering.Model.Keys;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Common.ServiceClients;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Key = DALRETEC.Atomic.Ciphering.Model.Keys.Key;

namespace Hes.Models
{
    public class MeterInformationManager
    {
        /// <summary>
        /// Static and shared by all instances, yet every constructor call replaces it with a new
        /// logger, so the catch blocks of the static methods write through whichever instance was
        /// built last.
        /// </summary>
        private static DebugFileLogger dfl;
        public GlobalKey EK_GlobalBroadcast { get; set; }
        public GlobalKey EK_GlobalUnicast { get; set; }
        public GlobalKey AK_GlobalUnicast { get; set; }
        public DedicatedKey EK_DedicatedUnicast { get; set; }
        public List<byte> LlsPassword { get; set; }
        public Key MasterKey { get; set; }
        public bool CipheringEnabled { get; set; }


        /// <summary>
        /// Set by the fetch methods once the master service has returned; the constructor starts
        /// both flags false.
        /// </summary>
        public bool informationGotFromMaster { get; set; }
        /// <summary>
        /// Set by SetMeterKeys once the keys and password have been converted, before the dedicated
        /// key and ciphering flag are assigned.
        /// </summary>
        public bool informationSetForMeter { get; set; }

        public MeterInformation meterInformation { get; set; }

        public MeterInformationManager()
        {
            this.informationGotFromMaster = false;
            this.informationSetForMeter = false;
            dfl = new DebugFileLogger();
            dfl.logFilePath = "MeterInformationManager";
        }
        /// <summary>
        /// Defaults to Ascii; switch to Hex before calling SetMeterKeys when the stored password is
        /// a hex string.
        /// </summary>
        private AsciiOrHexLls _asciiOrHexLls = AsciiOrHexLls.Ascii;
        public AsciiOrHexLls asciiOrHexLls
        {
            get { return _asciiOrHexLls; }
            set { _asciiOrHexLls = value; }
        }

        public enum AsciiOrHexLls
        {
            Ascii,
            Hex
        }
        /// <summary>
        /// A null key string leaves the matching property null instead of failing, but the password
        /// string has no null check and goes straight to the converter.
        /// </summary>
        public static void SetMeterKeys(MeterInformationManager meterInformationManager, MeterInformation meterInformation)
        {
            try
            {
                // The encryption keys carry the key set their security control byte names and the
                // deciphering picks by.
                meterInformationManager.MasterKey = meterInformation.MasterKey == null ? null : new GlobalKey(Key_Set.Unicast,
                    Utility.FillBytesByHexString(meterInformation.MasterKey));
                meterInformationManager.EK_GlobalBroadcast = meterInformation.GlobalBroadcastEncryptionKey == null ? null : new GlobalKey(Key_Set.Broadcast,
                    Utility.FillBytesByHexString(meterInformation.GlobalBroadcastEncryptionKey));
                meterInformationManager.EK_GlobalUnicast = meterInformation.GlobalUnicastEncryptionKey == null ? null : new GlobalKey(Key_Set.Unicast,
                    Utility.FillBytesByHexString(meterInformation.GlobalUnicastEncryptionKey));
                meterInformationManager.AK_GlobalUnicast = meterInformation.Authenticationkey == null ? null : new GlobalKey(Key_Set.Broadcast,
                     Utility.FillBytesByHexString(meterInformation.Authenticationkey));
                // Picks the converter for the password text, so the same string gives different
                // bytes in the two modes.
                if (meterInformationManager.asciiOrHexLls == AsciiOrHexLls.Ascii)
                    meterInformationManager.LlsPassword = Utility.FillBytesbyAsciiString(meterInformation.LlsPassword);
                else
                    meterInformationManager.LlsPassword = Utility.FillBytesByHexString(meterInformation.LlsPassword);

                meterInformationManager.informationSetForMeter = true;
                // A fresh random dedicated key is made on each call, so calling SetMeterKeys again
                // replaces the earlier one.
                meterInformationManager.EK_DedicatedUnicast = new DedicatedKey(DedicatedKey.GenerateRandom());
                meterInformationManager.CipheringEnabled = meterInformation.CipheredEnabled;


            }
            catch (Exception ex)
            {
                // Whatever failed, the log entry and the new Exception carry this prefix followed
                // by the original message text only.
                dfl.writeEntry("Some Keys are Null" + ex.Message);
                throw new Exception("Some Keys are Null" + ex.Message);
            }
        }

        /// <summary>
        /// Creates a new manager and fills it from GetMeterKeyAsync for the given device; no keys
        /// are built here, so SetMeterKeys must follow before the key properties hold anything.
        /// </summary>
        public static async Task<MeterInformationManager> getMeterInsformationAsync(string DeviceName)
        {
            try
            {
                MeterInformationManager meterInformationManager = new MeterInformationManager();

                MasterServices service = new MasterServices();
                service.Open();

                MeterInformation meterinformation = await service.MasterService.GetMeterKeyAsync(DeviceName);

                // Each call opens and closes its own MasterServices client.
                service.Close();
                meterInformationManager.meterInformation = meterinformation;
                meterInformationManager.informationGotFromMaster = true;

                return meterInformationManager;
            }
            catch (Exception ex)
            {
                dfl.writeEntry("Master Getting Information Problem " + ex.Message);
                throw new Exception("Master Getting Information Problem " + ex.Message);
            }
        }
        /// <summary>
        /// Blocking twin of getMeterInsformationAsync: it uses the synchronous GetMeterKey call
        /// with the same steps and error handling.
        /// </summary>
        public static MeterInformationManager getMeterInsformation(string DeviceName)
        {
            try
            {
                MeterInformationManager meterInformationManager = new MeterInformationManager();

                MasterServices service = new MasterServices();
                service.Open();

                MeterInformation meterinformation = service.MasterService.GetMeterKey(DeviceName);

                service.Close();
                meterInformationManager.meterInformation = meterinformation;
                meterInformationManager.informationGotFromMaster = true;

                return meterInformationManager;
            }
            catch (Exception ex)
            {
                dfl.writeEntry("Master Getting Information Problem " + ex.Message);
                throw new Exception("Master Getting Information Problem " + ex.Message);
            }
        }

        /// <summary>
        /// Asks the master service to register a new meter association and returns a manager
        /// holding the MeterInformation it sends back, marked as got from master.
        /// </summary>
        public static async Task<MeterInformationManager> NewMeterAssociation(string atomicIpAddress, string meterName, string meterIpAddress, DateTime registerDate)
        {
            try
            {
                MeterInformationManager meterInformationManager = new MeterInformationManager();

                MasterServices service = new MasterServices();
                service.Open();

                MeterInformation meterinformation = await service.MasterService.NewMeterAssociationAsync(atomicIpAddress, meterName, meterIpAddress, registerDate);

                service.Close();
                meterInformationManager.meterInformation = meterinformation;
                meterInformationManager.informationGotFromMaster = true;

                return meterInformationManager;
            }
            catch (Exception ex)
            {
                dfl.writeEntry("Master Getting Information Problem " + ex.Message);
                throw new Exception("Master Getting Information Problem " + ex.Message);
            }
        }
        /// <summary>
        /// Batch form of NewMeterAssociation: one service call covers the whole list, then one
        /// manager is made per returned MeterInformation, in the returned order.
        /// </summary>
        public static async Task<List<MeterInformationManager>> NewMetersAssociation(string atomicIpAddress, List<NewMeterAssociation> NewMetersAssociation)
        {
            try
            {
                List<MeterInformationManager> meterInformationManagers = new List<MeterInformationManager>();

                MasterServices service = new MasterServices();
                service.Open();

                List<MeterInformation> meterinformations = await service.MasterService.NewMetersAssociationAsync(atomicIpAddress, NewMetersAssociation);

                service.Close();
                // An empty result list gives an empty list of managers; each new manager also
                // replaces the static logger through its constructor.
                foreach (MeterInformation meterinformation in meterinformations)
                {
                    meterInformationManagers.Add(new MeterInformationManager()
                    {
                        meterInformation = meterinformation,
                        informationGotFromMaster = true
                    });
                }


                return meterInformationManagers;
            }
            catch (Exception ex)
            {
                dfl.writeEntry("Master Getting Information Problem " + ex.Message);
                throw new Exception("Master Getting Information Problem " + ex.Message);
            }
        }
    }
}
