/*
 * Holds an attribute number and its data type. shortName stays 0 unless a caller sets it.
 */
using static Contracts.Data_Formats;

namespace DALRETEC.Atomic.Core.Classes.ClassesComponents
{
    public class AttributeDescription
    {
        public sbyte attribute { get; set; }
        public Data dataType { get; set; }
        public int shortName { get; set; }

        public AttributeDescription() { }
    }
}
