using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcCommands;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcCommands.HdlcCommandChilren.UnnumberedFormatCommandsChildren.Classes;
using System;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcCommands.HdlcCommandChilren.UnnumberedFormatCommandsChildren
{
    /// <summary>
    /// Client send disconnect request.After Server replay UA.we need break the connection.
    /// </summary>
    public class Disc : UnnumberedFormatCommand
    {
        /// <summary>
        /// Has no information field, so toByteList gives no bytes, as for Ua.
        /// </summary>
        public Disc() : base()
        {
            type = Type.Disc;
        }
    }
}
