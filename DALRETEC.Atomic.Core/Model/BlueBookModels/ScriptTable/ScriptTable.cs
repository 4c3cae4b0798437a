/*
 * Builds script tables both ways: objects to TLV trees for writing, and TLV trees back to objects
 * for reading. ScriptTable is an array of Script structures, and each Script is an identifier plus
 * an array of ActionSpecification structures. The fillByTlv methods read children by fixed
 * position, so they must stay in step with the child order that the toTLV methods write.
 * toScriptTableOutput walks the same hierarchy and asks createActionSpecification for a
 * class-specific copy of each action before converting it to its output form.
 */
using Contracts;
using DALRETEC.Atomic.Core.Classes;
using DALRETEC.Atomic.Core.Model.BlueBookModels.ScriptTable.ScriptChildren;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALRETEC.Atomic.Core.Model.BlueBookModels.ScriptTable
{
    /// <summary>
    /// An element described in BB
    /// </summary>
    public class ActionSpecification : IClassId
    {
        /// <summary>
        /// Counts the five children written by toTLV and read back by index in fillByTlv.
        /// </summary>
        public const uint ACTIONSPECIFICATION_FIELD_COUNT = 5;
        public enum ServiceId
        {
            WriteAttribute = 1,
            ExecuteSpecificMethod = 2
        }
        /// <summary>
        /// Encoded as a one-byte ENUM. The defined values are 1 and 2.
        /// </summary>
        public ServiceId service_id { get; set; }
        public ushort class_id { get; set; }
        public string logical_name { get; set; }
        /// <summary>
        /// Signed, and encoded as a one-byte integer.
        /// </summary>
        public SByte index { get; set; }
        public TLV parameter { get; set; }

        public ActionSpecification()
        {
            parameter = new TLV();
        }
        /// <summary>
        /// Child order is service_id, class_id, logical_name, index, parameter. fillByTlv reads
        /// tlvs[0] to tlvs[4] in this same order. logical_name must not be null, because its Length
        /// is read.
        /// </summary>
        public TLV toTLV()
        {
            // logical_name is passed with the Hex reading type, unlike the plain octet strings
            // elsewhere in these models. parameter is inserted as the TLV already stored, not
            // re-encoded.
            TLV ActionSpecificationTLV = new TLV(Data_Formats.Data.structure,
                ACTIONSPECIFICATION_FIELD_COUNT,
                new TLV[] { new TLV( Data_Formats.Data.ENUM, 1, (byte)service_id),
                            new TLV(Data_Formats.Data.long_unsigned, 2, class_id),
                            new TLV(Data_Formats.Data.octet_string, (uint)logical_name.Length, logical_name, TLV.ReadingType_HE_MDM.Hex),
                            new TLV(Data_Formats.Data.integer, 1, index),
                            parameter});
            return ActionSpecificationTLV;
        }

        /// <summary>
        /// Expects tt.val to be a TlvStruct with at least five children. A different shape throws
        /// InvalidCastException or IndexOutOfRangeException, and the exception propagates to the
        /// caller.
        /// </summary>
        internal static ActionSpecification fillByTlv(TLV tt)
        {
            try
            {
                var ActionSpecification = new ActionSpecification();
                TlvStruct tlvStruct = (TlvStruct)tt.val;
                // The value goes through its string form, so a decoded 2 becomes "2" and parses to
                // ExecuteSpecificMethod. Enum.Parse also accepts an undefined number such as "7"
                // without throwing.
                ActionSpecification.service_id = (ServiceId)Enum.Parse(typeof(ServiceId), Convert.ToString(tlvStruct.tlvs[0].val));
                ActionSpecification.class_id = Convert.ToUInt16(tlvStruct.tlvs[1].val);
                ActionSpecification.logical_name = tlvStruct.tlvs[2].val.ToString();
                ActionSpecification.index = Convert.ToSByte(tlvStruct.tlvs[3].val);
                // The fifth child is kept as-is, so the decoded parameter is the same TLV object
                // that came from the tree.
                ActionSpecification.parameter = tlvStruct.tlvs[4];
                return ActionSpecification;
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// The base version yields null. toScriptOutput calls this on the object returned by
        /// createActionSpecification, so the output depends on that object's type.
        /// </summary>
        public virtual ActionSpecificationOutput toActionSpecificationOutput()
        {
            return null;
        }

    }

    /// <summary>
    /// An element described in BB
    /// </summary>
    public class Script : IClassId
    {
        /// <summary>
        /// Matches the identifier child and the actions array child.
        /// </summary>
        public const uint SCRIPT_FIELD_COUNT = 2;


        public ushort script_identifier { get; set; }
        public List<ActionSpecification> actions { get; set; }


        public Script()
        {
            actions = new List<ActionSpecification>();
        }

        /// <summary>
        /// script_identifier is written as a two-byte long_unsigned, followed by an array with one
        /// structure per action in list order.
        /// </summary>
        public TLV toTLV()
        {
            TLV script_identifierTLV = new TLV(Data_Formats.Data.long_unsigned, 2, script_identifier);

            TLV[] actionsTLVs = new TLV[actions.Count];
            for(int i = 0; i < actions.Count; i++)
            {
                actionsTLVs[i] = actions[i].toTLV();
            }

            TLV ScriptTLV =
                new TLV(Contracts.Data_Formats.Data.structure, SCRIPT_FIELD_COUNT, new TLV[]
                {
                     script_identifierTLV,
                     new TLV(Data_Formats.Data.array, (uint)actions.Count, actionsTLVs),
                });
            return ScriptTLV;
        }

        /// <summary>
        /// Expects a TlvStruct whose first child holds the identifier and whose second child's val
        /// is a TLV array of action structures.
        /// </summary>
        public static Script fillByTlv(TLV tlv)
        {
            try
            {
                var script = new Script();
                var tlvStruct = (TlvStruct)tlv.val;
                script.script_identifier = Convert.ToUInt16(tlvStruct.tlvs[0].val);
                // Each element goes through ActionSpecification.fillByTlv, so one malformed action
                // makes the whole script fail.
                foreach (TLV t in (TLV[])tlvStruct.tlvs[1].val)
                {
                    script.actions.Add(ActionSpecification.fillByTlv(t));
                }
                return script;
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Walks the actions in order and adds one converted entry per action. An action of an
        /// unrecognised class throws from createActionSpecification, so nothing is returned for
        /// that script.
        /// </summary>
        public ScriptOutput toScriptOutput()
        {
            ScriptOutput so = new ScriptOutput();
            so.script_identifier = script_identifier;
            for (int i = 0; i < actions.Count; i++)
            {
                so.actions.Add(createActionSpecification(actions[i]).toActionSpecificationOutput());
            }
            return so;
        }

        /// <summary>
        /// Chooses the subtype by comparing class_id with the classId of a freshly built
        /// Class70_DisconnectControl, then of Class6_RegisterActivation. The first match wins.
        /// </summary>
        public virtual ActionSpecification createActionSpecification(ActionSpecification actionSpecification)
        {
            if (actionSpecification.class_id == new Class70_DisconnectControl().classId)
            {
                DisconnectControlStateActionSpecification disconnectControlStateActionSpecification =
                    new DisconnectControlStateActionSpecification();

                disconnectControlStateActionSpecification.class_id = actionSpecification.class_id;
                disconnectControlStateActionSpecification.index = actionSpecification.index;
                disconnectControlStateActionSpecification.logical_name = actionSpecification.logical_name;
                // parameter is assigned, not re-encoded, so the new object holds the same
                // parameter value as the input.
                disconnectControlStateActionSpecification.parameter = actionSpecification.parameter;
                disconnectControlStateActionSpecification.service_id = actionSpecification.service_id;

                return disconnectControlStateActionSpecification;
            }
            else if (actionSpecification.class_id == new Class6_RegisterActivation().classId)
            {
                RegisterActivationActionSpecification registerActivationActionSpecification =
                   new RegisterActivationActionSpecification();

                registerActivationActionSpecification.class_id = actionSpecification.class_id;
                registerActivationActionSpecification.index = actionSpecification.index;
                registerActivationActionSpecification.logical_name = actionSpecification.logical_name;
                registerActivationActionSpecification.parameter = actionSpecification.parameter;
                registerActivationActionSpecification.service_id = actionSpecification.service_id;

                return registerActivationActionSpecification;
            }
            // Any class_id that is neither of the two recognised classes ends here.
            throw new Exception("Uknown Action Specification");
        }

    }

    /// <summary>
    /// An element described in BB
    /// </summary>
    public class ScriptTable: IClassId
    {
        /// <summary>
        /// Script order is kept when encoding and decoding.
        /// </summary>
        public List<Script> scripts { get; set; }

        public ScriptTable()
        {
            scripts = new List<Script>();
        }

        /// <summary>
        /// The table is a bare array: its count is the number of scripts and each child is a Script
        /// structure. An empty table gives count 0.
        /// </summary>
        public TLV toTLV()
        {
            TLV[] value = new TLV[scripts.Count];
            for (int i = 0; i < scripts.Count; i++)
            {
                value[i] = scripts[i].toTLV();
            }
            // No wrapping structure is added, so fillByTlv reads tlv.val directly as the array.
            TLV ScriptTableTLV = new TLV(Data_Formats.Data.array, (uint)scripts.Count, value);
            return ScriptTableTLV;
        }

        /// <summary>
        /// Expects tlv.val to be a TLV array. A null val makes the foreach throw.
        /// </summary>
        public static ScriptTable fillByTlv(TLV tlv)
        {
            try
            {
                var scriptTable = new ScriptTable();
                // Scripts are decoded in array order. A failure in any one of them propagates and
                // discards the partly filled table.
                foreach (TLV t in (TLV[])tlv.val)
                {
                    scriptTable.scripts.Add(Script.fillByTlv(t));
                }
                return scriptTable;
            }
            catch (Exception)
            {

                throw;
            }
        }


        /// <summary>
        /// Scripts are converted in order, one output per script.
        /// </summary>
        public ScriptTableOutput toScriptTableOutput()
        {
            ScriptTableOutput sto = new ScriptTableOutput();
            for (int i = 0; i < scripts.Count; i++)
            {
                sto.scripts.Add(scripts[i].toScriptOutput());
            }
            return sto;
        }
    }
}
