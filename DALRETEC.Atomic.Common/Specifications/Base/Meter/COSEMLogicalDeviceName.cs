/*
 * Models a 16-character logical device name and converts it to the eight-byte SystemTitle form.
 * The name is laid out as three manufacturer characters, three decimal digits for a type byte, two
 * digits for a function value and eight serial digits. FunctionType splits the function value into
 * four bit flags, and RfDeviceId derives a 24-bit id from the serial digits.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DALRETEC.Atomic.Common.Specifications.Base.Meter
{
    public class COSEMLogicalDeviceName
    {
        public const int LENGTH = 16;
        public string DeviceName { get; set; }

        public string ManufacturerCode { get; set; } //3char

        public UInt32 SN { get; set; } //7digit => type = UInt23

        public FunctionType FT { get; set; }


        public COSEMLogicalDeviceName() { }
        public COSEMLogicalDeviceName(string LogicalName)
        {
            DeviceName = LogicalName;
            // This runs outside the try, so a name shorter than three characters throws from the
            // constructor. The serial and function parses fail quietly: a bad function field
            // leaves FT null, and a bad serial leaves SN at 0 and FT null because the function
            // parse is skipped.
            ManufacturerCode = DeviceName.Substring(0, 3);
            try
            {
                SN = Convert.ToUInt32(DeviceName.Substring(8));  //error handling for wrong serial number


                FT = new FunctionType(Convert.ToInt32(DeviceName.Substring(6, 2)));
            }
            catch (Exception) { }
        }

        public virtual SystemTitle toSystemTitle()
        {
            try
            {
                var outputBytes = new List<byte>();
                outputBytes.AddRange(Contracts.Utility.FillBytesbyAsciiString(ManufacturerCode));
                //T  (three ascii in decimal)
                if (!byte.TryParse(DeviceName.Substring(3, 3), out byte firstByte))
                {
                    return null;
                }
                outputBytes.Add(firstByte);
                //function typecode and serinalNumber;
                byte[] sn = BitConverter.GetBytes(SN);
                // On a little-endian host sn[3] is the serial's top byte, and the function value
                // is shifted into its high nibble. For the name ABC1000100000042 the output is 41
                // 42 43 64 10 00 00 2A, and any parse failure returns null.
                byte functType = (byte)(FT.FunctionTypeNum << 4);
                outputBytes.Add((byte)(sn[3] | functType));
                outputBytes.Add(sn[2]);
                outputBytes.Add(sn[1]);
                outputBytes.Add(sn[0]);
                SystemTitle sysT = new SystemTitle(outputBytes);
                return sysT;
            }
            catch (Exception)
            {
                return null;
            }

        }
    }

    public class FunctionType
    {
        //0 – Disconnector extension
        //1 – Load Management extension
        //2 – Multi-Utility extension
        public bool DisconnectorExtension { get; set; } //bool
        public bool LoadManagementExtension { get; set; } //bool
        public bool MultiUtilityExtension { get; set; } //bool
        //3 – Reserved for future use 	
        public bool reservedFutureUse { get; set; } //bool

        public byte FunctionTypeNum { get; set; }

        public FunctionType(int n)
        {
            // The four flags are set from bit positions 0 to 3 of n, as Contracts.Utility.TestBit
            // reports them.
            FunctionTypeNum = (byte)n;
            if (Contracts.Utility.TestBit(FunctionTypeNum, 0)) { DisconnectorExtension = true; } else { DisconnectorExtension = false; }
            if (Contracts.Utility.TestBit(FunctionTypeNum, 1)) { LoadManagementExtension = true; } else { LoadManagementExtension = false; }
            if (Contracts.Utility.TestBit(FunctionTypeNum, 2)) { MultiUtilityExtension = true; } else { MultiUtilityExtension = false; }
            if (Contracts.Utility.TestBit(FunctionTypeNum, 3)) { reservedFutureUse = true; } else { reservedFutureUse = false; }
        }

    }

    public class RfDeviceId
    {
        public UInt32 devId { get; set; }
        public RfDeviceId(UInt32 devId)
        {
            this.devId = devId;
        }
        public static RfDeviceId fillByLogicalDevName(COSEMLogicalDeviceName cOSEMLogicalDeviceName)
        {
            // Reads the seven characters from index 9, which are the serial digits without the
            // first one, and keeps the low 24 bits.
            var deviceId = Convert.ToUInt32(cOSEMLogicalDeviceName.DeviceName.Substring(9, 7));
            return new RfDeviceId(deviceId & 0x00ffffff);
        }

        public override string ToString()
        {

            // Slot 0 holds the big-endian bytes, so devId 42 renders as 0x0 0x0 0x0 0x2A.
            ByteBuffer buffer = new ByteBuffer();
            buffer.pushUInt32(0, devId);
            return buffer.ToString();
        }
    }
}
