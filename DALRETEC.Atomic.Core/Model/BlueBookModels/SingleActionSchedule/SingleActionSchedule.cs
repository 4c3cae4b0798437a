/*
 * Encodes single-action-schedule values as TLV trees. ExecutedScript pairs a script logical name
 * with a selector. ExecutionTime is an array of ExecutionTimeDate structures, and each of those
 * holds a time then a date. ExecTimeType is a one-byte enum. Each class encodes itself, and
 * ExecutionTime calls each ExecutionTimeDate's toTLV.
 */
using Contracts;
using DALRETEC.Atomic.Core.Classes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALRETEC.Atomic.Core.Model.BlueBookModels.SingleActionSchedule
{
    /// <summary>
    /// An element described in BB
    /// </summary>
    public class ExecutedScript : IClassId
    {
        /// <summary>
        /// Counts the two children: the logical name, then the selector.
        /// </summary>
        const uint EEXCUTED_SCRIPT_FIELD_COUNT = 2;
        public string script_logical_name { get; set; }
        public UInt16 script_selector { get; set; }

        public Contracts.TLV toTLV()
        {
            // Length is the string's character count. script_logical_name must be set before
            // encoding, because a null name throws.
            TLV script_logical_nameTLV = new TLV(Data_Formats.Data.octet_string, (uint)script_logical_name.Length, script_logical_name);
            // The selector is written as a two-byte long_unsigned, so values 0 to 65535 fit.
            TLV script_selectorTLV = new TLV(Data_Formats.Data.long_unsigned, 2, script_selector);

            TLV ExecutedScriptTLV =
                new TLV(Contracts.Data_Formats.Data.structure, EEXCUTED_SCRIPT_FIELD_COUNT, new TLV[]
                {
                     script_logical_nameTLV,
                     script_selectorTLV,
                });
            return ExecutedScriptTLV;
        }
    }

    /// <summary>
    /// An element described in BB
    /// </summary>
    public class ExecutionTime : IClassId
    {
        /// <summary>
        /// List order becomes array order in the encoded value.
        /// </summary>
        public List<ExecutionTimeDate> executionTimeDates { get; set; }

        public ExecutionTime()
        {
            executionTimeDates = new List<ExecutionTimeDate>();
        }
        /// <summary>
        /// Each entry's own structure TLV becomes one array element. For example, two entries give
        /// an array with count 2.
        /// </summary>
        public TLV toTLV()
        {
            try
            {
                TLV[] valueTemp = new TLV[this.executionTimeDates.Count];
                for(int i = 0; i < this.executionTimeDates.Count; i++)
                {
                    valueTemp[i] = this.executionTimeDates[i].toTLV();
                }
                // An empty list still encodes as an array with count 0.
                TLV executionTime = new TLV(Data_Formats.Data.array, (uint)this.executionTimeDates.Count, valueTemp);
                return executionTime;
            }
            catch(Exception)
            {
                throw;
            }
        }
    }

    /// <summary>
    /// An element described in BB
    /// </summary>
    public class ExecTimeType : IClassId
    {
        /// <summary>
        /// The five values are written as the enum's byte value, 1 to 5.
        /// </summary>
        public enum Type
        {
            sizeOfExecutionTime_1___wildcardDateAllowed = 1,
            sizeOfExecutionTime_n___allTimeValuesTheSame_WildcardsInDateNotAllowed = 2,
            sizeOfExecutionTime_n___allTimeValuesTheSame_WildcardsInDateAreAllowed = 3,
            sizeOfExecutionTime_n___TimeValuesMayBeDifferent_WildcardsInDateNotAllowed = 4,
            sizeOfExecutionTime_n___TimeValuesMayBeDifferent_WildcardsInDateAreAllowed = 5
        }
        /// <summary>
        /// Defaults to 0, which is not one of the named values, until a caller sets it.
        /// </summary>
        public Type type { get; set; }

        public Contracts.TLV toTLV()
        {
            try
            {
                // Casting to Byte writes the numeric value, for example 3 for the third member.
                TLV ExecutionTimeTypeTLV = new TLV(
                    Data_Formats.Data.ENUM, 1, (Byte)type);
                return ExecutionTimeTypeTLV;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }

    /// <summary>
    /// An element described in BB
    /// </summary>
    public class ExecutionTimeDate : IClassId
    {
        /// <summary>
        /// Counts the structure's two children.
        /// </summary>
        const uint LEN_EXECUTION_TIME_DATE = 2;

        public HE_Time time { get; set; }
        public HE_Date date { get; set; }
        public ExecutionTimeDate()
        {
            // Both parts start as new default objects, so toTLV can be called without setting them
            // first.
            time = new HE_Time();
            date = new HE_Date();
        }

        public TLV toTLV()
        {
            try
            {
                // Time comes before date inside the structure, and a reader must use the same
                // order.
                TLV ExecutionTimeDateTLV = new TLV(Data_Formats.Data.structure, LEN_EXECUTION_TIME_DATE, new TLV[] { time.toTLV(), date.toTLV() });
                return ExecutionTimeDateTLV;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
