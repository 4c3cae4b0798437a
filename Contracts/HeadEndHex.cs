/*
 * Serializable request for one meter that carries a byte string and a SendOrReceive mode saying
 * whether to send, receive, or do one after the other.
 */
using System.Runtime.Serialization;

namespace Contracts
{
    [DataContract]
    public class HeadEndHex
    {
        [DataMember]
        public Meter meter { get; set; }
        [DataMember]
        public SendOrReceive sendOrReceive { get; set; }

        [DataMember]
        public string sendBytesString { get; set; }
        [DataContract]
        public enum SendOrReceive { [EnumMember] SendOnly, [EnumMember] ReceiveOnly, [EnumMember] SendAfterReceive, [EnumMember] ReceiveAfterSend };
    }
}
