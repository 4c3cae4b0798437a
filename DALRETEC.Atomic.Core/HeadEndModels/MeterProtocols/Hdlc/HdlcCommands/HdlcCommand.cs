/*
 * Abstract base for link commands: each carries a kind tag and a control field, and subclasses
 * supply toByteList to serialise their body.
 */
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcCommands.Classes;
using System;
using System.Collections.Generic;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcCommands
{
    public abstract class HdlcCommand
    {
        public Type type { get; set; }

        public enum Type
        {
            SNRM,
            Ua,
            Disc,
        }

        public ControlField controlField { get; set; }

        protected HdlcCommand()
        {

        }

        public abstract List<byte> toByteList();


    }
}
