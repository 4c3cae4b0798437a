/*
 * Overrides the server system title with a fixed hex value in place of the configured one.
 */
using Contracts;

namespace DALRETEC.Atomic.Common.Specifications.Base.Meter.ServerSystemTitleChildren
{
    public class SoldaRoServerSystemTitle : ServerSystemTitle
    {
        public override SystemTitle getServerSystemTitle()
        {
            return new SystemTitle(Utility.FillBytesByHexString("4858451100000000"));
        }
    }
}
