/*
 * Encodes a U-format HDLC control field into one byte from b0, b1, the pf flag and five modifier
 * flags. Both constructors set b0 and b1; only the list constructor fills the modifier.
 */
using Contracts;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcCommands.Classes.ControlFieldChildren.Classes;
using System.Collections.Generic;
using System.Linq;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcCommands.Classes.ControlFieldChildren
{
    public class UformatControlField : ControlField
    {
        public bool b1 { get; set; }

        //functionModifier takes 5 bits
        public FunctionModifier functionModifier { get; set; }

        /// <summary>
        /// Leaves the modifier empty, so toByte throws IndexOutOfRangeException until
        /// setFunctionModifier is given five flags.
        /// </summary>
        public UformatControlField()
        {
            b0 = true;
            b1 = true;

            functionModifier = new FunctionModifier();
        }
        /// <summary>
        /// setFunctionModifier throws unless the list has exactly five entries.
        /// </summary>
        public UformatControlField(List<bool> modifier)
        {
            b0 = true;
            b1 = true;

            functionModifier = new FunctionModifier();
            this.functionModifier.setFunctionModifier(modifier);
        }

        /// <summary>
        /// Bit map: modifier index 4 goes to bit 7, index 3 to bit 6, index 2 to bit 5, pf to bit
        /// 4, index 1 to bit 3, index 0 to bit 2, b1 to bit 1 and b0 to bit 0. Example: index 4
        /// true and pf true, with b0 and b1 set, gives 0x80 + 0x10 + 0x02 + 0x01 = 0x93.
        /// </summary>
        public override byte toByte()
        {
            byte bt = (byte)0;
            //m3
            if (functionModifier.getFunctionModifier().ToArray()[4])
            {
                bt = Utility.SetBit(bt, 7);
            }
            //m2
            if (functionModifier.getFunctionModifier().ToArray()[3])
            {
                bt = Utility.SetBit(bt, 6);
            }
            //m1
            if (functionModifier.getFunctionModifier().ToArray()[2])
            {
                bt = Utility.SetBit(bt, 5);
            }
            if (pf)
            {
                bt = Utility.SetBit(bt, 4);
            }
            //m5
            if (functionModifier.getFunctionModifier().ToArray()[1])
            {
                bt = Utility.SetBit(bt, 3);
            }
            //m4
            if (functionModifier.getFunctionModifier().ToArray()[0])
            {
                bt = Utility.SetBit(bt, 2);
            }
            if (b1)
            {
                bt = Utility.SetBit(bt, 1);
            }
            if (b0)
            {
                bt = Utility.SetBit(bt, 0);
            }
            return bt;
        }
    }
}
