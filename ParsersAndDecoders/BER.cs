/*
 * Passes a byte list to TlvBer.ParseTlv and returns the top-level BER entries. Any parse exception
 * reaches the caller unchanged, including the ArgumentException raised for an empty list.
 */
using DALRETEC.Atomic.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ParsersAndDecoders
{
    public class BER
    {
        public static List<TlvBer> Decode(List<byte> bytes)
        {
            try
            {
                List<TlvBer> tlvs = TlvBer.ParseTlv(bytes.ToArray());

                return tlvs;
            }
            catch (Exception)
            {
                throw;
            }

        }

    }
}
