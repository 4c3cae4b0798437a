/*
 * Plain record that DB_Logger fills on each call with the caller's name, IP, optional signal
 * strength and the local time.
 */
using System;

namespace DALRETEC.Atomic.Common.Logger.Models
{
    public class MeterRegisteration
    {
        public String CosemLogicalDevName { get; set; }
        public String Ip { get; set; }
        public int? GPRS_signal_strength { get; set; }
        public DateTime Datetime { get; set; }
    }
}
