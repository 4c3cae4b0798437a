namespace DALRETEC.Atomic.Servers.MdmService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AddressFamily", Namespace="http://schemas.datacontract.org/2004/07/System.Net.Sockets")]
    public enum AddressFamily : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = -1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unspecified = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unix = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InterNetwork = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ImpLink = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Pup = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Chaos = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NS = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Ipx = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Iso = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Osi = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Ecma = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DataKit = 9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Ccitt = 10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Sna = 11,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DecNet = 12,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DataLink = 13,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Lat = 14,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        HyperChannel = 15,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AppleTalk = 16,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NetBios = 17,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        VoiceView = 18,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FireFox = 19,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Banyan = 21,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Atm = 22,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InterNetworkV6 = 23,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Cluster = 24,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Ieee12844 = 25,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Irda = 26,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NetworkDesigners = 28,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Max = 29,
    }
}
