/*
 * Last state in the chain. It converts each key's hex value to bytes and stores it in the matching
 * key slot of the meter's ConnectedMeters entry, then ends the chain by returning no next state.
 */
using Contracts;
using System;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using Hes.Models;

namespace DALRETEC.Atomic.KeyManagement.Phases
{
    public class Step4_UpdateHeadEndKeys : KeyWrapBaseState
    {

        private bool updateTheDB(AMeterKeys aMeterKeys)
        {
            return true;
        }
        private bool updateConnectedMeters(AMeterKeys aMeterKeys)
        {
            try
            {
                var meterInfo = ConnectedMeters.getByName(aMeterKeys.meter.Name);
                // When the meter is not found in ConnectedMeters, nothing is changed, but the
                // success message is still logged and true is returned.
                if (meterInfo != null)
                {
                    foreach (var key in aMeterKeys.keys)
                    {
                        // Key ids outside these four cases are passed over without error.
                        switch (key.key_id)
                        {
                            case Key.Key_id.GlobalUnicastEncryptionKey:
                                meterInfo.meterInfo.EK_GlobalUnicast.encryptionKey = Utility.FillBytesByHexString(key.value);
                                break;
                            case Key.Key_id.GlobalBroadcastEncryptionKey:
                                meterInfo.meterInfo.EK_GlobalBroadcast.encryptionKey = Utility.FillBytesByHexString(key.value);
                                break;
                            case Key.Key_id.AuthenticationKey:
                                meterInfo.meterInfo.AK_GlobalUnicast.encryptionKey = Utility.FillBytesByHexString(key.value);
                                break;
                            case Key.Key_id.MasterKey_KEK:
                                meterInfo.meterInfo.MasterKey.encryptionKey = Utility.FillBytesByHexString(key.value);
                                break;

                        }
                    }
                }
                KeyTransferLogger.log(true, "The Key(s) updated successfully ");
                return true;

            }
            catch (Exception ex)
            {
                KeyTransferLogger.log(true, "The Key(s) update Problem " + ex.Message);
                return false;
            }
        }

        public override async Task process()
        {
            // The flag here only records the outcome, because createNextState ends the chain
            // either way.
            success = updateConnectedMeters(aMeterKeys);
        }


        public override KeyWrapBaseState createNextState()
        {
            return null;
        }

    }
}
