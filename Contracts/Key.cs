/*
 * Carries one key value with its kind, an info text, a success flag and an optional response time.
 */
using System;
using Contracts;
using System.Runtime.Serialization;

namespace Contracts
{
    [DataContract]
    public class Key
    {
        [DataContract]
        public enum Key_id
        {
            /// <summary>
            /// Because the enum is a data contract, only members marked EnumMember can be
            /// serialized, and they travel by name.
            /// </summary>
            [EnumMember] GlobalUnicastEncryptionKey = 0,
            [EnumMember] GlobalBroadcastEncryptionKey = 1,
            [EnumMember] AuthenticationKey = 2,
            [EnumMember] MasterKey_KEK = 3
        }
        [DataMember]
        public string value { get; set; }
        [DataMember]
        public Key_id key_id { get; set; }
        [DataMember]
        public string info { get; set; }
        [DataMember]
        public bool success { get; set; }
        [DataMember]
        public DateTime? ResponseToMdmDateTime { get; set; }
    }
}
