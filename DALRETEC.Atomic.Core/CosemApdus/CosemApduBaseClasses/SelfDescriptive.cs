/*
 * Two-valued flag: NotSelfDescriptive is 0 and SelfDescriptive is 1.
 */
namespace DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses
{
    public enum SelfDescriptive { NotSelfDescriptive, SelfDescriptive }
}
