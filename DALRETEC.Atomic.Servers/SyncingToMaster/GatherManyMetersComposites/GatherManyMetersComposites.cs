/*
 * A lock-guarded queue of meters waiting to be sent to the master, plus the entry record whose two
 * flags the batch sync uses to decide which entries it removes.
 */
using System;
using System.Collections.Generic;
using Hes.Models;

namespace DALRETEC.Atomic.Servers.SyncingToMaster.GatherManyMetersComposites
{
    #region [Temp Meters]
    public class ServerTempMeters
    {
        /// <summary>
        /// 20000 only sets the starting capacity; the list still grows past it.
        /// </summary>
        public List<ServerTempMeter> temporaryMeters = new List<ServerTempMeter>(20000);
        /// <summary>
        /// Adding and clearing here lock this object, and the batch sync locks it when it selects
        /// and removes entries.
        /// </summary>
        public object locktemporaryMeters = new object();
        #region [Temp Meters Functions]
        public virtual void addToTemporaryMeters(BaseMeter meter, DateTime registeredDateTime)
        {
            lock (this.locktemporaryMeters)
            {
                // Each call adds a new entry, so the same meter enqueued twice gets two entries.
                temporaryMeters.Add(new ServerTempMeter { meterParent = meter, registeredDateTime = registeredDateTime });
            }
        }
        public virtual void removeAllTemporaryMeters()
        {
            lock (this.locktemporaryMeters)
            {
                // An always-true predicate empties the list but keeps the same list object.
                temporaryMeters.RemoveAll(x => true);
            }
        }
        #endregion
    }
    public class ServerTempMeter
    {
        public BaseMeter meterParent { get; set; }
        public DateTime registeredDateTime { get; set; }
        public bool syncToMaster = false;
        public bool streamClosedSomeWhere = false;
    }
    #endregion
}
