/*
 * Parses an eight-byte system title, held as a hex string, into manufacturer code, function type
 * and serial number, and rebuilds the 16-character logical device name from those parts.
 */
using Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DALRETEC.Atomic.Common.Specifications.Base.Meter
{
    public class SystemTitle
    {
        public string sysT { get; set; }

        public string ManufacturerCode { get; set; } //3char
        public UInt32 SN { get; set; } //7digit => type = UInt23
        public FunctionType FT { get; set; }


        public SystemTitle(List<byte> systemTitleBytes)
        {
            sysT = Utility.ConvertToHexStringWithout(systemTitleBytes.ToArray());
            ManufacturerCode = Utility.ConvertHexStrToAsciiStr(sysT.Substring(0, 6));
            // From byte 4 on, the high nibble is the function type and the remaining seven hex
            // digits are the serial. A leading zero completes four bytes, which are reversed for
            // BitConverter on a little-endian host, so the bytes 41 42 43 64 10 00 00 2A give FT 1
            // and SN 42.
            SN = extractSerialNum(sysT);
            FT = new FunctionType(Convert.ToInt32(sysT.Substring(8, 1), 16));
        }

        private UInt32 extractSerialNum(string p)
        {

            byte[] snBytes = Utility.FillBytesByHexString("0" + p.Substring(9)).ToArray();
            Array.Reverse(snBytes);
            return BitConverter.ToUInt32(snBytes, 0);
        }

        public virtual COSEMLogicalDeviceName toCOSEMLogicalDeviceName()
        {
            try
            {
                StringBuilder DevicenameInDecimal = new StringBuilder(Utility.ConvertHexStrToAsciiStr(sysT.Substring(0, 6))); //three ascii in decimal like 71 82 84 
                StringBuilder typeInDecimal = new StringBuilder(Convert.ToByte(sysT.Substring(6, 2), 16).ToString()); //meter type is t like 41
                while (typeInDecimal.ToString().Length < 3)
                {
                    typeInDecimal = new StringBuilder("0" + typeInDecimal);
                }
                StringBuilder FT = new StringBuilder(Convert.ToByte(sysT.Substring(8, 1), 16).ToString());
                while (FT.ToString().Length < 2)
                {
                    FT = new StringBuilder("0" + FT);
                }
                StringBuilder serialNumInDecimal = new StringBuilder(Convert.ToUInt32(sysT.Substring(9, 7), 16).ToString()); //serial number like 8957496
                while (serialNumInDecimal.ToString().Length < 8)
                {
                    serialNumInDecimal = new StringBuilder("0" + serialNumInDecimal);
                }
                // The parts are zero-padded to 3, 2 and 8 digits after the three letters, giving
                // LENGTH characters; the bytes above yield ABC1000100000042, which the
                // COSEMLogicalDeviceName constructor parses back into the same SN and FT.
                return new COSEMLogicalDeviceName(DevicenameInDecimal.ToString() + typeInDecimal.ToString() + FT.ToString() + serialNumInDecimal.ToString());
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
