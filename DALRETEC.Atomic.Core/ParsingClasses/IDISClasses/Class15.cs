/*
 * Data holder for an association object, built from the BaseClasses types. All fields are
 * settable, and the secret is kept as a plain string.
 */
using DALRETEC.Atomic.Core.ParsingClasses.BaseClasses;

namespace DALRETEC.Atomic.Core.ParsingClasses.IDISClasses
{
    public class Class15
    {
        public string logical_name { get; set; }
        public Object_List_Type object_list { get; set; }
        public Associated_Partners_Type associated_partners_id { get; set; }
        public Context_Name_Type application_context_name { get; set; }
        public xDLMS_Context_Type xDLMS_context_info { get; set; }
        public Mechanism_Name_Type authentication_mechanism_name { get; set; }
        public string secret { get; set; }
    
    }
}
