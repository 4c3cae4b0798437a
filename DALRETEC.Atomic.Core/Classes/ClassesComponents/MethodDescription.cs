/*
 * Holds a method number, kept in the property named attribute, whether the method is mandatory or
 * optional, and a short name.
 */
namespace DALRETEC.Atomic.Core.Classes.ClassesComponents
{
    public class MethodDescription
    {
        public sbyte attribute { get; set; }
        public enum MandatoryOptional
        {
            Mandatory, Optional
        }
        public MandatoryOptional M_O { get; set; }
        public int shortName { get; set; }

        public MethodDescription() { }
    }
}
