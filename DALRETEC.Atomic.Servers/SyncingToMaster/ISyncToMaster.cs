/*
 * Base for the master-sync strategies: every member is a virtual async no-op, so a subclass
 * overrides only the overloads it needs and callers may call any of them on any strategy.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Contracts;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Common.ServiceClients;
using Hes.Models;

namespace DALRETEC.Atomic.Servers.SyncingToMaster
{
    public abstract class ISyncToMaster
    {
        #region [syncFunctionsDeclaration] 
        public virtual async Task sync(BaseMeter meter, string meterId, DateTime registeredDateTime, string eventMeter, string eventData) { }
        /// <summary>
        /// This overload takes the registration time as text and an optional extra argument.
        /// </summary>
        public virtual async Task sync(BaseMeter meter, string meterId, string registeredDateTime,string eventMeter, string eventData, string additonal = "") { }
        public virtual async Task syncAll() { }
        /// <summary>
        /// The batch overload accepts any list of BaseMeter subtypes with one shared registration
        /// time.
        /// </summary>
        public virtual async Task syncAll<T>(List<T> metersToSync, DateTime registeredDateTime,string eventMeter, string eventData) where T : BaseMeter { }
        #endregion End of syncFunctionsDeclaration
    }
}
