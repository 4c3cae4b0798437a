/*
 * Serializable record for a Dcu that carries an integer id, a name, a long tracking code, its
 * meter connection interface, its calendar type and a phone number, all sent as data members.
 */
using System.Runtime.Serialization;

namespace Contracts
{
    [DataContract]
    public class Dcu
    {
        [DataMember]
        public int MRid { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public long MeterTrackingCode { get; set; }
        [DataMember]
        public MeterConnectionInterface meterConnectionInterface { get; set; }
        [DataMember]
        public CalendarType calendar { get; set; }
        [DataMember]
        public string phoneNumber { get; set; }
    }
}
