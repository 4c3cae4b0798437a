namespace Contracts {
    /// <summary>
    /// The protocol a meter is spoken to with. The master sets it on a meter's connection interface
    /// (MetersRequestsProcess picks the state machine by it); a DLMS meter object holds the framing
    /// its packets go in (MeterComponentsFactory picks the meter protocol by it).
    /// </summary>
    public enum ApplicationProtocol {
        NotDetermined,
        Dlms,
        DlmsOverTcpUdpIp,
        DlmsOverLoraServerIp,
        Solrifen,
        Solnevik,
        RF,
        MaketritechCluster,
        PLC,
        DLMS_3098,
        DLMS_3099,
        DLMS_4055,
        Wrapper,
        Hdlc,
        RFWrapper,
        DigitalWrapper
    }
}
