/*
 * Abstract base giving each derived data contract a serialized long Id.
 */
using System.Runtime.Serialization;

namespace Contracts
{
    [DataContract]
    public abstract class BaseEntity
    {
        [DataMember]
        public long Id { get; set; }
    }
}
