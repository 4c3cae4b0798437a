/*
 * Describes class 17 for building requests: class id 17, the assignment list as attribute 2 of
 * array type, and one optional method numbered 1. Each getter returns a new description object, so
 * changing one copy does not affect later reads.
 */
using DALRETEC.Atomic.Core.Classes.ClassesComponents;
using static Contracts.Data_Formats;

namespace DALRETEC.Atomic.Core.Classes
{
    public class Class17_SapAssignment : ClassesBase
    {
        public override ushort classId => 17;
        /// <summary>
        /// Throws when read; only subclasses such as SAP_Assignment_List supply a usable id.
        /// </summary>
        public override string instanceId => throw new System.NotImplementedException();

        // attributes
        public AttributeDescription SAP_assignment_list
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


        // methods
        public MethodDescription connect_logical_device
        {
            get
            {
                return new MethodDescription { attribute = 1, M_O = MethodDescription.MandatoryOptional.Optional };
            }
        }
    }
}
