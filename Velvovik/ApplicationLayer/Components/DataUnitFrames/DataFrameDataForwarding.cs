/*
 * Base type for forwarding payloads. Both members return null here, and F1TransparentForwarding
 * overrides toByteList to serialize its own fields.
 */
using System.Collections.Generic;

namespace Velvovik.ApplicationLayer.Components.DataUnitFrames
{
    public class DataFrameDataForwarding
    {
        public virtual List<byte> toByteList()
        {
            return null;
        }

        public static DataFrameDataForwarding fillByBytes(List<byte> bytes)
        {
            return null;
        }
    }
}
