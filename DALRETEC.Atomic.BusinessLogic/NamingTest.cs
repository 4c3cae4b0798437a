/*
 * Builds DLMS naming objects from strings: one method parses a hex system title into a
 * SystemTitle_IDIS, and the other wraps a logical device name in COSEMLogicalDeviceName_FAHAM and
 * calls toSystemTitle on it.
 */
using DALRETEC.Atomic.Common.Specifications.Base.Meter;
using DALRETEC.Atomic.Common.Specifications.FAHAM.Meter;
using DALRETEC.Atomic.Common.Specifications.IDIS.Meter;
using Contracts;

namespace DALRETEC.Atomic.BusinessLogic
{
    public class NamingTest
    {
        public static SystemTitle testSystemTitle(string systemTitle)
        {
            // The hex text is parsed to bytes first, and the result is returned through the base
            // SystemTitle type.
            SystemTitle systemtitle = new SystemTitle_IDIS(Utility.FillBytesByHexString(systemTitle));

            return systemtitle;
        }


        public static COSEMLogicalDeviceName testCOSEMLogicalDeviceName(string logicalname)
        {
            COSEMLogicalDeviceName cosemlogicalname = new COSEMLogicalDeviceName_FAHAM(logicalname);
            // The name object, not this converted value, is what the method returns.
            var systemTitle = cosemlogicalname.toSystemTitle();

            return cosemlogicalname;
        }
    }
}
