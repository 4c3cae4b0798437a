/*
 * Converts the association's application context between an enum value and its wire form. One
 * constructor takes the enum directly and the other takes a context byte from 1 to 4. ToByteList
 * writes a fixed ten-byte prefix and then the same byte number, so the two directions agree. Any
 * other byte leaves the field at the enum's default value, and ToByteList throws
 * ArgumentOutOfRangeException for any value outside its four cases.
 */
using System;
using System.Collections.Generic;
using static Contracts.Enums;

namespace DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren
{
  public class ApplicationContextName
  {
    public readonly ApplicationContextNameEnum ApplicationContextNameEnum;

    public ApplicationContextName(ApplicationContextNameEnum contextId)
    {
      ApplicationContextNameEnum = contextId;
    }

    public ApplicationContextName(byte applicationContextNameEnum)
    {
      switch (applicationContextNameEnum)
      {
        case 1:
          ApplicationContextNameEnum = ApplicationContextNameEnum.Logical_Name_Referencing_No_Ciphering;
          break;
        case 2:
          ApplicationContextNameEnum = ApplicationContextNameEnum.Short_Name_Referencing_No_Ciphering;
          break;
        case 3:
          ApplicationContextNameEnum = ApplicationContextNameEnum.Logical_Name_Referencing_With_Ciphering;
          break;
        case 4:
          ApplicationContextNameEnum = ApplicationContextNameEnum.Short_Name_Referencing_With_Ciphering;
          break;
      }
    }

    public List<byte> ToByteList()
    {
      // The prefix is copied unchanged and only the eleventh byte, appended below, depends on the
      // context; for example, Short_Name_Referencing_With_Ciphering ends the list with 4.
      List<byte> pdu = new List<byte>(){0xA1, 9, 6, 7, 0x60, 0x85, 0x74, 05, 08, 0x01};
      switch (ApplicationContextNameEnum)
      {
        case ApplicationContextNameEnum.Logical_Name_Referencing_No_Ciphering:
          pdu.Add(1);
          break;
        case ApplicationContextNameEnum.Short_Name_Referencing_No_Ciphering:
          pdu.Add(2);
          break;
        case ApplicationContextNameEnum.Logical_Name_Referencing_With_Ciphering:
          pdu.Add(3);
          break;
        case ApplicationContextNameEnum.Short_Name_Referencing_With_Ciphering:
          pdu.Add(4);
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }

      return pdu;
    }
  }
}
