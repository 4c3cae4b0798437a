/*
 * Data contract for a tariff request. It holds the target meters, a request Guid, a calendar name,
 * and special days, seasons, weeks and days as DTO lists. It also carries an activation time
 * string, an immediate flag, a sync or async mode and a procedure version string. TariffResult and
 * TariffResultDetail carry a RequestId Guid of the same kind.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Contracts;

namespace Contracts {

    [DataContract]
    public class TariffParameter {
        
        [DataMember]
        public List<Meter> Meters { get; set; }

        [DataMember]
        public Guid RequestId { get; set; }

        [DataMember]
        public string CalendarName { get; set; }        

        [DataMember]
        public List<SpecialDayDTO> SpecialDays { get; set; }

        [DataMember]
        public List<SeasonDTO> Seasons { get; set; }

        [DataMember]
        public List<WeekDTO> Weeks { get; set; }

        [DataMember]
        public List<DayDTO> Days { get; set; }

        [DataMember]
        public string ActivationTime { get; set; }

        [DataMember]
        public bool imediately { get; set; }

        [DataMember]
        public ServiceEnums.MdmRequestSyncAsyncType syncAsync{ get; set; }

	    [DataMember]
	    public string ProcedureVersion{ get; set; }
	}

}
