/*
 * Holds one key's id and its wrapped value as hex text, and encodes them as a two-element
 * structure TLV: first an enum of length 1 carrying the key id, then an octet string built from
 * the hex text.
 */
using Contracts;
using System;

namespace DALRETEC.Atomic.KeyManagement.Model
{
    public class KeyTransferData : IClassId
    {
        public const UInt32 KEY_TRANSFER_DATA_COUNT = 2;
        public Key.Key_id keyId { get; set; }
        public String keyWrapped { get; set; }

        public TLV toTLV()
        {
            TLV keyIdTLV = new TLV(Data_Formats.Data.ENUM, 1, (Byte)this.keyId);

            // The length passed here is the hex string's character count, for example 48 for a
            // 24-byte value. keyWrapped must not be null, or this line throws.
            TLV keyWrappedTLV = new TLV(Data_Formats.Data.octet_string, (uint)this.keyWrapped.Length, this.keyWrapped, TLV.ReadingType_HE_MDM.Hex);

            TLV keyData = new TLV(Data_Formats.Data.structure, KEY_TRANSFER_DATA_COUNT, new TLV[] { keyIdTLV, keyWrappedTLV });

            return keyData;
        }


    }
}
