using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcCommands.HdlcCommandChilren.UnnumberedFormatCommandsChildren.Classes;
using System;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcCommands.HdlcCommandChilren.UnnumberedFormatCommandsChildren
{
    /// <summary>
    /// Client/Server token-passing method
    /// </summary>
    public class Ua : UnnumberedFormatCommand
    {
        /// <summary>
        /// Sets no information field, so toByteList gives no bytes for this command.
        /// </summary>
        public Ua() : base()
        {
            type = Type.Ua;
        }
    }
}
