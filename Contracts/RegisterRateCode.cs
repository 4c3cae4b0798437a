/*
 * Data contract pairing a register id with its rate code string.
 */
using System.Runtime.Serialization;

namespace Contracts {
	[DataContract]
	public class RegisterRateCode {

		[DataMember]
		public int registerId { get; set; }

		[DataMember]
		public string RateCode { get; set; }

	}

}
