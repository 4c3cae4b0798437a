using System.Runtime.Serialization;

namespace Contracts
{
    /// <summary>
    /// The system or step that reported a ReadingQuality; sent to the master with it as its
    /// Source. HeadEndSystem comes first, so a quality made without a source reports the head-end.
    /// </summary>
    [DataContract]
    public enum SystemIdentifierCode
    {
        [EnumMember]
        HeadEndSystem,
        [EnumMember]
        HES,
        [EnumMember]
        eHes,
        [EnumMember]
        DALRETEC,
        [EnumMember]
        DlmsCosemCore,
        [EnumMember]
        GSDinternalProcess,
        [EnumMember]
        MasterToGSD,
        [EnumMember]
        HE_MDM,
        [EnumMember]
        UI,
        [EnumMember]
        EndPoint,
        [EnumMember]
        ReadingSystem,
        [EnumMember]
        ReceiveFromMeter,
        [EnumMember]
        xDlmsMeterError,
        [EnumMember]
        MeterIsDisconnectedErrorId,
        [EnumMember]
        RF,
        [EnumMember]
        ITA_SERVICE,
        [EnumMember]
        SOLNEVIK_SERVICE,
        [EnumMember]
        MeterConnectionIn,
        [EnumMember]
        OperationIdentifierIn,
        [EnumMember]
        OperationIdentifierOut,
        [EnumMember]
        SolrifenVee
    }
}
