/*
 * Plain data classes with no logic. Class15 uses them to describe an association object: the
 * objects it exposes and their access rights, the client and server SAPs, the application context
 * and authentication mechanism names, and the xDLMS context.
 */
using System;

namespace DALRETEC.Atomic.Core.ParsingClasses.BaseClasses
{
   /// <summary>
   /// Pairs the attribute rights with the method rights for one listed object.
   /// </summary>
   public class Access_Right
    {
        public Attribute_Access_Descriptor attribute_access { get; set; }
        public Method_Access_Descriptor method_Access { get; set; }
    }

    /// <summary>
    /// Client SAP is signed and one byte wide. Server SAP is an unsigned 16-bit value.
    /// </summary>
    public class Associated_Partners_Type
    {
        public sbyte client_SAP { get; set; }
        public ushort server_SAP { get; set; }
    }

    /// <summary>
    /// Holds one item per attribute. The array may be null when nothing sets it.
    /// </summary>
    public class Attribute_Access_Descriptor
    {
        public Attribute_Access_Item[] attribute_access_items { get; set; }
    }

    public class Attribute_Access_Item
    {
        /// <summary>
        /// Signed one-byte attribute number, with access_mode and the allowed selectors alongside.
        /// </summary>
        public sbyte attribute_id { get; set; }

        public byte access_mode { get; set; }

        public sbyte[] access_selectors { get; set; }

    }

    /// <summary>
    /// The name's seven components, each kept as its own field. Only country_name_element is 16
    /// bits wide.
    /// </summary>
    public class Context_Name_Structure
    {
        public byte joint_iso_ctt_element { get; set; }
        public byte country_element { get; set; }
        public UInt16 country_name_element { get; set; }
        public byte identified_organization_element { get; set; }
        public byte DLMS_UA_element { get; set; }
        public byte application_context_element { get; set; }
        public byte context_id_element { get; set; }
    }

    /// <summary>
    /// Carries the name both as its structured elements and as a string. Either may be left unset.
    /// </summary>
    public class Context_Name_Type
    {
        public Context_Name_Structure context_name_structure { get; set; }
        public string octet_string { get; set; }
    }

    /// <summary>
    /// Has the same layout as Context_Name_Structure, except the sixth and seventh components name
    /// the authentication mechanism.
    /// </summary>
    public class Mechanism_Name_Structure
    {
        public byte joint_iso_ctt_element { get; set; }
        public byte country_element { get; set; }
        public UInt16 country_name_element { get; set; }
        public byte identified_organization_element { get; set; }
        public byte DLMS_UA_element { get; set; }
        public byte authentication_mechanism_name_element { get; set; }
        public byte mechanism_id_element { get; set; }
    }

    public class Mechanism_Name_Type
    {
        public Mechanism_Name_Structure mechanism_name_structure { get; set; }
        public String octet_string { get; set; }
    }

    /// <summary>
    /// Holds one method id with its access mode, not an array like the attribute side.
    /// </summary>
    public class Method_Access_Descriptor
    {
        public sbyte method_id { get; set; }

        public Byte access_mode { get; set; }
    }

    /// <summary>
    /// One entry of the object list, giving the class, version, logical name and access rights.
    /// </summary>
    public class Object_List_Element 
    {
        public UInt16 class_id { get; set; }
        public Byte version { get; set; }
        public string logical_name { get; set; }
        public Access_Right access_rights { get; set; }
    }

    public class Object_List_Type
    {
        public Object_List_Element[] object_list_elements { get; set; }
    }

    /// <summary>
    /// conformance and cyphering_info are kept as strings. The PDU sizes are unsigned 16-bit
    /// values, so they can be at most 65535.
    /// </summary>
    public class xDLMS_Context_Type 
    {
        public string conformance { get; set; }
        public ushort max_receive_pdu_size { get; set; }
        public ushort max_send_pdu_size { get; set; }
        public byte DLMS_version_number { get; set; }
        public sbyte quality_of_service { get; set; }
        
        public string cyphering_info { get; set; }
        
    }

}
