/*
 * Builds the set-normal-response-mode command. It is an information field with format identifier
 * 0x81 and one group 0x80 holding four link parameters: maximum information length for transmit
 * and receive, and window size for transmit and receive. Each property setter stores its backing
 * value and also writes a parameter with identifier 0x05 to 0x08 into that group, so the group and
 * the properties stay in step. The constructor must create the information field and its group
 * before assigning the properties, because every setter indexes dataLinkLayerSubfields[0].
 */
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcCommands;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcCommands.Classes.ControlFieldChildren;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcCommands.HdlcCommandChilren.UnnumberedFormatCommandsChildren.Classes;

using System;
using System.Collections.Generic;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcCommands.HdlcCommandChilren.UnnumberedFormatCommandsChildren
{
    /// <summary>
    /// first step for client send to server.initiate the setting parameters of data link layer.
    /// server need accept and reply UA(Unnumbered acknowledge) unless packet error or limits error.
    /// </summary>
    public class Snrm : UnnumberedFormatCommand
    {
        /// <summary>
        /// Upper bound checked by both window setters. Any value above 7 throws, while 0 is
        /// accepted.
        /// </summary>
        private const int MAX_WINDOW_SIZE = 7;

        /// <summary>
        /// These initial values are always replaced, because the constructor assigns all four
        /// properties.
        /// </summary>
        private object _maxInformationLenTx = Convert.ToByte(128);

        private object _maxInformationLenRx = Convert.ToByte(128);

        private UInt32 _windowsSizeTx = 1;

        private UInt32 _windowsSizeRx = 1;

        /// <summary>
        /// snrm instance
        /// </summary>
        public Snrm(object maxInformationLenTx, object maxInformationLenRx, UInt32 windowsSizeTx, UInt32 windowsSizeRx) : base()
        {
            type = Type.SNRM;

            informationField = new InformationField(0x81);

            informationField.dataLinkLayerSubfields.Add(new DataLinkLayerSubfield(0x80));

            // Assigned in this order, the parameters enter the group as 0x05, 0x06, 0x07, 0x08,
            // which is also the order in which they serialise.
            this.maxInformationLenTx = maxInformationLenTx;

            this.maxInformationLenRx = maxInformationLenRx;

            this.windowsSizeTx = windowsSizeTx;

            this.windowsSizeRx = windowsSizeRx;

            // Replaces the control field that the base constructor created, then sets the pf bit
            // on the new one.
            controlField = new UformatControlField(new List<bool> { true, false, false, false, false });
            controlField.pf = true;
        }

        #region
        public object maxInformationLenTx
        {
            get
            {
                return _maxInformationLenTx;
            }
            set
            {
                _maxInformationLenTx = value;
                informationField.dataLinkLayerSubfields[0].addParameter(ParameterField.fromObject(0x05, value));
            }

        }

        public object maxInformationLenRx
        {
            get
            {
                return _maxInformationLenRx;
            }
            set
            {
                _maxInformationLenRx = value;
                informationField.dataLinkLayerSubfields[0].addParameter(ParameterField.fromObject(0x06, value));
            }
        }

        public UInt32 windowsSizeTx
        {
            get
            {
                return _windowsSizeTx;
            }
            set
            {
                // The value is unsigned, so only the upper bound needs checking. A rejected value
                // leaves both the backing field and the group parameter unchanged.
                if (value <= MAX_WINDOW_SIZE)
                {
                    _windowsSizeTx = value;
                    informationField.dataLinkLayerSubfields[0].addParameter((ParameterField.fromObject(0x07, value)));
                }
                else
                {
                    throw new Exception("Maximum Tx Window Size Must be 7");
                }

            }

        }

        public UInt32 windowsSizeRx
        {
            get
            {
                return _windowsSizeRx;
            }
            set
            {
                if (value <= MAX_WINDOW_SIZE)
                {
                    _windowsSizeRx = value;
                    informationField.dataLinkLayerSubfields[0].addParameter((ParameterField.fromObject(0x08, value)));
                }
                else
                {
                    throw new Exception("Maximum Rx Window Size Must be 7");
                }

            }

        }

        #endregion
    }
}
