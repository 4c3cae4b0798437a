/*
 * Models the register-activation mask list and turns it into nested TLV trees. MaskList wraps each
 * RegisterActMask's structure TLV in an outer TLV whose data format comes from the
 * Class6_RegisterActivation maskList attribute. RegisterAssignment and
 * ObjectDefinition_RegisterActivation only hold values and have no encoding here.
 */
using Contracts;
using DALRETEC.Atomic.Core.Classes;
using System.Collections.Generic;

namespace DALRETEC.Atomic.Core.Model.BlueBookModels.RegisterActivation
{
    /// <summary>
    /// An element described in BB
    /// </summary>
    public class MaskList : IClassId
    {
        /// <summary>
        /// Order in this list is the order of the encoded mask entries.
        /// </summary>
        public List<RegisterActMask> registerActMasks { get; set; }

        /// <summary>
        /// Set once in the constructor. toTLV depends on it for the outer element's format.
        /// </summary>
        private Data_Formats.Data maskListDataFormat;

        public MaskList()
        {
            registerActMasks = new List<RegisterActMask>();
            // A Class6_RegisterActivation is built only to read the maskList attribute's declared
            // data type, so the outer TLV follows that class's definition rather than a hard-coded
            // format.
            Class6_RegisterActivation regActivation = new Class6_RegisterActivation();
            maskListDataFormat = regActivation.maskList.dataType;
        }
        public TLV toTLV()
        {
            // An empty mask list still yields an outer TLV with count 0 and an empty child array.
            TLV[] value = new TLV[registerActMasks.Count];
            for (int i = 0; i < registerActMasks.Count; i++)
            {
                value[i] = registerActMasks[i].toTLV();
            }
            // The count passed is the number of masks. For example, three masks give count 3 with
            // three structure children.
            TLV maskListTLV = new TLV(maskListDataFormat, (uint)registerActMasks.Count, value);
            return maskListTLV;
        }
    }

    /// <summary>
    /// An element described in BB
    /// </summary>
    public class ObjectDefinition_RegisterActivation
    {
        public ushort class_id { get; set; }
        public string logical_name { get; set; }
    }

    /// <summary>
    /// An element described in BB
    /// </summary>
    public class RegisterActMask : IClassId
    {
        /// <summary>
        /// Matches the two children built in toTLV: the name, then the index array.
        /// </summary>
        public const int RegisterActMask_FIELD_COUNT = 2;

        public string mask_name { get; set; }
        /// <summary>
        /// Each entry is encoded as a one-byte unsigned value.
        /// </summary>
        public List<byte> index_list { get; set; }

        public RegisterActMask()
        {
            index_list = new List<byte>();
        }

        public TLV toTLV()
        {
            // The length is the string's character count. mask_name must be set before encoding,
            // because a null name throws here.
            TLV mask_nameTLV = new TLV(Data_Formats.Data.octet_string, (uint)mask_name.Length, mask_name);
            
            // Example: index_list {1, 3} becomes an array TLV with count 2 holding two one-byte
            // unsigned TLVs.
            TLV[] index_listTLVs = new TLV[index_list.Count];
            for (int i = 0; i < index_list.Count; i++)
            {
                index_listTLVs[i] = new TLV(Data_Formats.Data.unsigned, 1, index_list[i]);
            }

            // Child order is the name, then the index array. A decoder reading this structure
            // relies on that order.
            TLV RegisterActMaskTLV =
                new TLV(Contracts.Data_Formats.Data.structure, RegisterActMask_FIELD_COUNT, new TLV[]
                {
                     mask_nameTLV,
                     new TLV(Data_Formats.Data.array, (uint)index_list.Count, index_listTLVs)
                });

            return RegisterActMaskTLV;
        }
    }

    /// <summary>
    /// An element described in BB
    /// </summary>
    public class RegisterAssignment 
    {
        /// <summary>
        /// Starts empty and is never null after construction.
        /// </summary>
        public List<ObjectDefinition_RegisterActivation> objectDefinitions { get; set; }
        public RegisterAssignment()
        {
            objectDefinitions = new List<ObjectDefinition_RegisterActivation>();
        }
    }
}
