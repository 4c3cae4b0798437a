/*
 * Eagerly created singleton that owns the in-memory MeterHex list. Writers and the upload engine
 * synchronize by locking the list object itself, so replacing it through the public setter would
 * leave them locking different objects.
 */
using DALRETEC.Atomic.Common.Logger.Models;
using System.Collections.Generic;

namespace DALRETEC.Atomic.Common.Logger
{
    public class MeterHexLogManager
    {
        private static MeterHexLogManager _instance = new MeterHexLogManager();
        public static MeterHexLogManager Instance
        {
            get
            {
                return _instance;
            }
        }
        public List<MeterHex> MeterHexLogs { get; set; }
        private MeterHexLogManager()
        {
            MeterHexLogs = new List<MeterHex>();
        }
    }
}
