/*
 * Describes class 6 (id 6). Attributes 2 and 3 are arrays and attribute 4 is an octet string, with
 * the logical name as attribute 1 from the base. Methods 1 to 3 are all optional. Every getter
 * builds a fresh object, so callers may change what they get without affecting other reads.
 */
using DALRETEC.Atomic.Core.Classes.ClassesComponents;
using static Contracts.Data_Formats;

namespace DALRETEC.Atomic.Core.Classes
{
    public class Class6_RegisterActivation : ClassesBase
    {
        public override ushort classId => 6;
        /// <summary>
        /// Throws when read; the classes in Class6_Objects override it with fixed ids.
        /// </summary>
        public override string instanceId => throw new System.NotImplementedException();

        // attributes
        public AttributeDescription registerAssignment
        {
            get
            {
                return new AttributeDescription
                {
                    attribute = 2,
                    dataType = Data.array
                };
            }
        }
        public AttributeDescription maskList
        {
            get
            {
                return new AttributeDescription
                {
                    attribute = 3,
                    dataType = Data.array
                };
            }
        }
        public AttributeDescription activeMask
        {
            get
            {
                return new AttributeDescription
                {
                    attribute = 4,
                    dataType = Data.octet_string
                };
            }
        }


        // methods
        public MethodDescription addRegister
        {
            get
            {
                // Method numbers are counted apart from attribute numbers. addRegister is method 1
                // even though attribute 1 is the logical name, and the number is kept in the
                // property called attribute.
                return new MethodDescription { attribute = 1, M_O = MethodDescription.MandatoryOptional.Optional };
            }
        }
        public MethodDescription addMask
        {
            get
            {
                return new MethodDescription { attribute = 2, M_O = MethodDescription.MandatoryOptional.Optional };
            }
        }
        public MethodDescription deleteMask
        {
            get
            {
                // deleteMask is method 3; addMask is method 2, one below it.
                return new MethodDescription { attribute = 3, M_O = MethodDescription.MandatoryOptional.Optional };
            }
        }
    }
}
