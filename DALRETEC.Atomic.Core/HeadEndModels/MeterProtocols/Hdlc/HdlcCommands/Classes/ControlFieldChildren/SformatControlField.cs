/*
 * S-format control field with b0 set and b1 clear; encoding it with toByte throws
 * NotImplementedException.
 */
using Contracts;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcCommands.Classes.ControlFieldChildren.Classes;
using System;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcCommands.Classes.ControlFieldChildren
{
    public class SformatControlField : ControlField
    {
        public bool b1 { get; set; }

        public SformatControlField()
        {
            b0 = true;
            b1 = false;
        }
        public override byte toByte()
        {
            throw new NotImplementedException();
        }
    }
}
