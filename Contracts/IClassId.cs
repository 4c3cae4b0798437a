namespace Contracts
{
    /// <summary>
    /// A DLMS data element that encodes itself as a TLV.
    /// </summary>
    public interface IClassId
    {
        TLV toTLV();
    }
}
