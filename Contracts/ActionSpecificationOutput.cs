/*
 * Data holder for one action inside a script output: a ushort class_id plus logical_name and
 * tariffName strings, each marked as a data member.
 */
namespace Contracts {
    public class ActionSpecificationOutput {
        [System.Runtime.Serialization.DataMemberAttribute]
        public ushort class_id {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute]
        public string logical_name {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute]
        public string tariffName {
            get;
            set;
        }

    }
}
