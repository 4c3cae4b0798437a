/*
 * Persistable log entry that takes its Id from BaseEntity and records an IP address, title,
 * optional body and timestamp, with annotated length limits.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace Contracts
{
    [DataContract]
    public class AtomicEventLog : BaseEntity
    {
        [DataMember]
        [MaxLength(20)]
        [Required]
        public string AtomicIpAddress { get; set; }

        [DataMember]
        [MaxLength(30)]
        [Required]
        public string Title { get; set; }

        /// <summary>
        /// Body is not Required, so null passes validation, while text over 100 characters fails
        /// it.
        /// </summary>
        [DataMember]
        [MaxLength(100)]
        public string Body { get; set; }

        [DataMember]
        public DateTime DateTime { get; set; }
    }
}
