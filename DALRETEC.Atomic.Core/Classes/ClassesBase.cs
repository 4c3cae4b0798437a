/*
 * Common root of the class descriptions. Every class must give its class id and may override
 * instanceId, which throws here. All classes share the logical name as attribute 1, an octet
 * string.
 */
using static Contracts.Data_Formats;
using DALRETEC.Atomic.Core.Classes.ClassesComponents;
using System;

namespace DALRETEC.Atomic.Core.Classes
{
    public abstract class ClassesBase
    {
        /// <summary>
        /// Virtual rather than abstract, so base classes can leave it throwing while concrete
        /// objects override it.
        /// </summary>
        public virtual string instanceId { get { throw new NotImplementedException(); } }
        public abstract ushort classId { get; }
        
        // attributes
        public virtual AttributeDescription logicalName
        {
            get
            {
                return new AttributeDescription
                {
                    attribute = 1,
                    dataType = Data.octet_string
                };
            }
        }
    }
}
