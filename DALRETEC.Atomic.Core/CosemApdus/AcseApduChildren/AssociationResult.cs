/*
 * Converts a result byte into AssociationResultEnum: 0 means accepted, 1 a permanent rejection and
 * 2 a transient rejection. Any other byte leaves the property at the enum's default.
 */
using static Contracts.Enums;

namespace DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren
{
  public class AssociationResult
  {
    public AssociationResultEnum AssociationResultEnum { get; set; }

    public AssociationResult(byte associationResultEnum)
    {
      switch (associationResultEnum)
      {
        case 0x00:
          this.AssociationResultEnum = AssociationResultEnum.Accepted;
          break;
        case 0x01:
          this.AssociationResultEnum = AssociationResultEnum.Rejected_permanent;
          break;
        case 0x02:
          this.AssociationResultEnum = AssociationResultEnum.Rejected_transient;
          break;
      }
    }
  }
}
