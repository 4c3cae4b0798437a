/*
 * Holds the modifier flags of a U-format control field. The list starts empty and is only replaced
 * by one with exactly five entries.
 */
using System;
using System.Collections.Generic;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcCommands.Classes.ControlFieldChildren.Classes
{
    public class FunctionModifier
    {

        private List<bool> _functionModifier;
        public FunctionModifier()
        {
            this._functionModifier = new List<bool>();
        }
        /// <summary>
        /// Read-only view over whichever list is currently held.
        /// </summary>
        public IReadOnlyCollection<bool> getFunctionModifier()
        {
            return _functionModifier.AsReadOnly();
        }
        /// <summary>
        /// Keeps the caller's list itself, so later changes to it show through. A null argument
        /// throws NullReferenceException at Count.
        /// </summary>
        public void setFunctionModifier(List<bool> val)
        {
            if (val.Count != 5)
            {
                throw new Exception("FunctionModifier must be an array of 5");
            }
            this._functionModifier = val;
        }
    }
}
