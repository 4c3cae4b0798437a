/*
 * Fetches the named meter's information asynchronously, applies its keys through SetMeterKeys and
 * returns the resulting MasterKey. Any exception during lookup or key setting turns into a null
 * result, so callers must check for null.
 */
using DALRETEC.Atomic.Ciphering.Model.Keys;
using System;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.KeyManagement.Phases
{
    public class Step1_GetKek
    {

        public static async Task<Key> start(String meterName)
        {
            try
            {
                var meterinformationmanager = await Hes.Models.MeterInformationManager.getMeterInsformationAsync(meterName);
                Hes.Models.MeterInformationManager.SetMeterKeys(meterinformationmanager, meterinformationmanager.meterInformation);
                return meterinformationmanager.MasterKey;
            }
            catch (Exception ex)
            {
                return null;
            }

        }

    }
}
