/*
 * Eagerly created singleton holding the in-memory MeterRegisteration list that DB_Logger appends
 * to under a lock on the list itself; readers must take the same lock.
 */
using DALRETEC.Atomic.Common.Logger.Models;
using System.Collections.Generic;

namespace DALRETEC.Atomic.Common.Logger
{
    public class MeterRegisterationManager
    {
        private static MeterRegisterationManager _instance = new MeterRegisterationManager();
        public static MeterRegisterationManager Instance
        {
            get
            {
                return _instance;
            }
        }
        public List<MeterRegisteration> MeterRegisterations { get; set; }
        private MeterRegisterationManager()
        {
            MeterRegisterations = new List<MeterRegisteration>();
        }
    }
}
