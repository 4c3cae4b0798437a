using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcCommands;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcCommands.Classes;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcCommands.Classes.ControlFieldChildren;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcCommands.HdlcCommandChilren.UnnumberedFormatCommandsChildren.Classes;
using System;
using System.Collections.Generic;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcCommands.HdlcCommandChilren
{
    /// <summary>
    /// <para>root class</para>
    /// </summary>
    public class UnnumberedFormatCommand : HdlcCommand
    {

        public InformationField informationField { get; set; }

        /// <summary>
        /// Every unnumbered command starts with a U-format control field. Subclasses may replace
        /// it.
        /// </summary>
        public UnnumberedFormatCommand() : base()
        {
            //type of unnumberf format has fixed length.No need to passing parameter
            controlField = new UformatControlField();
        }


        #region 
        /// <summary>
        /// Serialises only the information field. A command without one, as Ua and Disc built by
        /// their own constructors, has no bytes.
        /// </summary>
        public override List<byte> toByteList()
        {
            try
            {
                return informationField == null ? new List<byte>() : informationField.toByteList();
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion
    }
}
