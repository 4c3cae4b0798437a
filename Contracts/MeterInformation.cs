/*
 * Stores a meter's connection settings as an entity derived from BaseEntity: logical device name,
 * key and password strings, a ciphering flag, protocol name, transport choice, IP address and
 * optional port. The DataAnnotations attributes cap string lengths and require the device name
 * wherever a validator or data layer reads them.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Contracts {

    [DataContract]
    public class MeterInformation:BaseEntity {

        [DataMember]
        [MaxLength(50)]
        [Required]
        public string CosemLogicalDeviceName { get; set; }

        [DataMember]
        [MaxLength(100)]
        public string GlobalBroadcastEncryptionKey { get; set; }

        [DataMember]
        [MaxLength(100)]
        public string GlobalUnicastEncryptionKey { get; set; }

        [DataMember]
        [MaxLength(100)]
        public string Authenticationkey { get; set; }

        [DataMember]
        [MaxLength(100)]
        public string MasterKey { get; set; }

        [DataMember]
        [MaxLength(100)]
        public string LlsPassword { get; set; }

        [DataMember]
        [MaxLength(100)]
        public string DedicatedUnicastEncryptionKey { get; set; }

        [DataMember]
        public bool CipheredEnabled { get; set; }

        [DataMember]
        [MaxLength(40)]
        public string Protocol { get; set; }

        [DataMember]
        [MaxLength(10)]
        public string TcpUdp { get; set; }

        [DataMember]
        [MaxLength(20)]
        public string IpAddress { get; set; }

        /// <summary>
        /// Nullable, so an unset port stays null rather than 0.
        /// </summary>
        [DataMember]
        public int? Port { get; set; }


    }

}
