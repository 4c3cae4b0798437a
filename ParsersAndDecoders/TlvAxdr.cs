/*
 * Encodes a TLV tree with a new DataFormatsByteManipulations on every call, so bytes accumulated
 * in one encoding never carry into the next, and copies the result into a new list.
 */
using Contracts;
using System.Collections.Generic;

namespace ParsersAndDecoders
{
    public class TlvAxdr
    {

        public static List<byte> TLV_toDATA(TLV tlv)
        {
            List<byte> result = new List<byte>();

            result.AddRange(new DataFormatsByteManipulations().DataTypesToDATA(tlv));
            return result;
        }
    }
}
