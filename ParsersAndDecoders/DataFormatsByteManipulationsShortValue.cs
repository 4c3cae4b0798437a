using Contracts;

namespace ParsersAndDecoders
{
    public partial class DataFormatsByteManipulations
    {
        /// <summary>
        /// The short value is a display text and is not written into the DATA bytes; with no
        /// implementing part the call in DataTypesToDATA does nothing.
        /// </summary>
        partial void AddShortValue(TLV tlv);
    }
}
