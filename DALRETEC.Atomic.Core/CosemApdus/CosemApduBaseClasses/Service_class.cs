/*
 * Two service classes: UNCONFIRMED is 0 and CONFIRMED is 1.
 */
namespace DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses
{
    public enum Service_class { UNCONFIRMED, CONFIRMED }
}
