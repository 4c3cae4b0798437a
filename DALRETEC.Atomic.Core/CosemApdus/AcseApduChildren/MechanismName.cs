/*
 * Converts a single mechanism number into MechanismNamesEnum, and encodes the chosen mechanism as
 * a fixed prefix followed by one identifying byte. The byte constructor and ToByteList use the
 * same numbering, 1 to 7. Number 0 maps to the lowest level mechanism, which encodes as no bytes
 * at all rather than as a prefix.
 */
using System;
using System.Collections.Generic;
using static Contracts.Enums;

namespace DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren
{
    public class MechanismName
    {
        /// <summary>
        /// Readonly, so the mechanism can only be chosen through a constructor.
        /// </summary>
        public readonly MechanismNamesEnum MechanismNamesEnum;

        public MechanismName(MechanismNamesEnum mechanismNames)
        {
            MechanismNamesEnum = mechanismNames;
        }

        /// <summary>
        /// Values above 7 fall to the default case, which leaves the field at the enum's default
        /// value and raises no error.
        /// </summary>
        public MechanismName(byte mechanismNamesEnum)
        {
            switch (mechanismNamesEnum)
            {
                case 0:
                    MechanismNamesEnum = MechanismNamesEnum.Cosem_Lowest_Level_Security_Mechanism_Name;
                    break;
                case 1:
                    MechanismNamesEnum = MechanismNamesEnum.Cosem_Low_Level_Security_Mechanism_Name;
                    break;
                case 2:
                    MechanismNamesEnum = MechanismNamesEnum.Cosem_High_Level_Security_Mechanism_Name;
                    break;
                case 3:
                    MechanismNamesEnum = MechanismNamesEnum.Cosem_High_Level_Security_Mechanism_Name_Using_MD5;
                    break;
                case 4:
                    MechanismNamesEnum = MechanismNamesEnum.Cosem_High_Level_Security_Mechanism_Name_Using_SHA1;
                    break;
                case 5:
                    MechanismNamesEnum = MechanismNamesEnum.Cosem_High_Level_Security_Mechanism_Name_Using_GMAC;
                    break;
                case 6:
                    MechanismNamesEnum = MechanismNamesEnum.Cosem_High_Level_Security_Mechanism_Name_Using_SHA256;
                    break;
                case 7:
                    MechanismNamesEnum = MechanismNamesEnum.Cosem_High_Level_Security_Mechanism_Name_Using_ECDSA;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the prefix with one trailing byte equal to the mechanism number; for example,
        /// Cosem_High_Level_Security_Mechanism_Name_Using_SHA256 appends 0x06, making a 9-byte
        /// list.
        /// </summary>
        public List<byte> ToByteList()
        {
            List<byte> lst = new List<byte>
            {
                0x8B,
                0x07,
                0x60,
                0x85,
                0x74,
                0x05,
                0x08,
                0x02,
            };
            switch (MechanismNamesEnum)
            {
                // The lowest level case returns an empty list, so the AARQ encoders add no
                // mechanism field and count zero bytes for it in their length.
                case MechanismNamesEnum.Cosem_Lowest_Level_Security_Mechanism_Name:
                    return new List<byte>();
                case MechanismNamesEnum.Cosem_Low_Level_Security_Mechanism_Name:
                    lst.Add(0x01);
                    break;
                case MechanismNamesEnum.Cosem_High_Level_Security_Mechanism_Name:
                    lst.Add(0x02);
                    break;
                case MechanismNamesEnum.Cosem_High_Level_Security_Mechanism_Name_Using_MD5:
                    lst.Add(0x03);
                    break;
                case MechanismNamesEnum.Cosem_High_Level_Security_Mechanism_Name_Using_SHA1:
                    lst.Add(0x04);
                    break;
                case MechanismNamesEnum.Cosem_High_Level_Security_Mechanism_Name_Using_GMAC:
                    lst.Add(0x05);
                    break;
                case MechanismNamesEnum.Cosem_High_Level_Security_Mechanism_Name_Using_SHA256:
                    lst.Add(0x06);
                    break;
                case MechanismNamesEnum.Cosem_High_Level_Security_Mechanism_Name_Using_ECDSA:
                    lst.Add(0x07);
                    break;
                // Any value not covered by the cases above, such as one cast from an unknown
                // number, throws ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return lst;
        }
    }
}
