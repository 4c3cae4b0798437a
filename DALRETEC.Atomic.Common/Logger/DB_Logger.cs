/*
 * Static helpers that append entries to the shared in-memory lists held by MeterHexLogManager and
 * MeterRegisterationManager. Each helper locks on the list object itself, the same lock
 * MeterHexLogEngine takes, so adds never overlap its copy and removal. Any exception from an add
 * is swallowed.
 */
using DALRETEC.Atomic.Common.Logger.Models;
using System;

namespace DALRETEC.Atomic.Common.Logger
{
    public class DB_Logger
    {
        public static void AddToMeterHexLog(MeterHex meterHex) 
        {
            lock (MeterHexLogManager.Instance.MeterHexLogs)
            {
                try
                {
                    MeterHexLogManager.Instance.MeterHexLogs.Add(meterHex);
                }
                catch (Exception ex)
                {
                }
            }
        }


        public static void AddToMeterRegisterLog(String CosemLogicalDevName, String Ip, int? GPRS_signal_strength)
        {
            lock (MeterRegisterationManager.Instance.MeterRegisterations)
            {
                try
                {
                    // The timestamp is taken here in local time rather than supplied by the
                    // caller.
                    MeterRegisterationManager.Instance.MeterRegisterations.Add(new MeterRegisteration()
                    {
                        CosemLogicalDevName = CosemLogicalDevName,
                        Ip = Ip,
                        GPRS_signal_strength = GPRS_signal_strength,
                        Datetime = DateTime.Now
                    });
                }
                catch (Exception ex)
                {
                }
            }
        }
    }
}
