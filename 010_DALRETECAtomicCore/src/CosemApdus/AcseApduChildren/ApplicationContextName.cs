using System;
using System.Collections.Generic;
using static Contracts.Enums;

namespace DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren
{
  /// <summary>
  /// Application context name. It encodes a fixed ASN.1 object-identifier prefix whose last arc
  /// picks LN or SN addressing, with or without ciphering.
  /// </summary>
  public class ApplicationContextName
  {
    public readonly ApplicationContextNameEnum ApplicationContextNameEnum;

    public ApplicationContextName(ApplicationContextNameEnum contextId)
    {
      ApplicationContextNameEnum = contextId;
    }

    /// <summary>
    /// Bytes other than 1 to 4 leave the field at its default, enum value 0.
    /// </summary>
    public ApplicationContextName(byte applicationContextNameEnum)
    {
      switch (applicationContextNameEnum)
      {
        case 1:
          ApplicationContextNameEnum = ApplicationContextNameEnum.LN_WITHOUT_CIPHERING;
          break;
        case 2:
          ApplicationContextNameEnum = ApplicationContextNameEnum.LN_WITH_CIPHERING;
          break;
        case 3:
          ApplicationContextNameEnum = ApplicationContextNameEnum.SN_WITHOUT_CIPHERING;
          break;
        case 4:
          ApplicationContextNameEnum = ApplicationContextNameEnum.SN_WITH_CIPHERING;
          break;
      }
    }

    public List<byte> ToByteList()
    {
      // A fixed tagged header followed by the OID prefix. The switch adds the final arc byte.
      List<byte> pdu = new List<byte>(){0xA1, 9, 6, 7, 0x60, 0x85, 0x74, 05, 08, 0x01};
      switch (ApplicationContextNameEnum)
      {
        case ApplicationContextNameEnum.LN_WITHOUT_CIPHERING:
          pdu.Add(1);
          break;
        case ApplicationContextNameEnum.LN_WITH_CIPHERING:
          pdu.Add(2);
          break;
        case ApplicationContextNameEnum.SN_WITHOUT_CIPHERING:
          pdu.Add(3);
          break;
        case ApplicationContextNameEnum.SN_WITH_CIPHERING:
          pdu.Add(4);
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }

      return pdu;
    }
  }
}
