using System.Runtime.Serialization;

namespace Contracts
{
    /// <summary>
    /// How a meter is reached. NoDcu, the first value, is a meter with no dcu. A meter behind a dcu
    /// is Throuth_Dc, or NotDirectToMeter while its requests are wrapped for the dcu in transparent
    /// mode; None is a meter object whose path is not set yet.
    /// </summary>
    [DataContract]
    public enum DirectToMeterOrThroughDc
    {
        [EnumMember]
        NoDcu,
        [EnumMember]
        Throuth_Dc,
        [EnumMember]
        NotDirectToMeter,
        [EnumMember]
        None
    }
}
