/*
 * Serializable wrapper holding only a calendar name string.
 */
using System.Runtime.Serialization;

namespace Contracts
{
    [DataContract]
    public class Calendar
    {
        [DataMember]
        public string name { get; set; }
    }
}
