/*
 * Data contract of a time string and register rate codes. ScriptSelector lacks DataMember, so it
 * stays out of serialization.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Contracts {

	[DataContract]
	public class RegistersSwitchDTO {

		[DataMember]
		public string Time { get; set; }

		[DataMember]
		public List<RegisterRateCode> registerRateCodes { get; set; }

		public ushort ScriptSelector { get; set; }
	}

	
	
}
