/*
 * Models the application-layer header that every frame type shares: an AFN code followed by a
 * frame sequence byte. toByteList writes these two fields, and subclasses put them first in their
 * own output by calling base.toByteList. fillByBytes reads the same two fields from the front of a
 * byte list. It then picks a subclass parser by AFN and hands it the remaining bytes. Only the
 * denial, link-detection and data-forwarding codes have parsers here, and the object returned is
 * the subclass instance that the chosen parser builds.
 */
using DALRETEC.Atomic.Common;
using Mbus.Models;
using Velvovik.ApplicationLayer.ApplicationLayerFrameChildren;
using System;
using System.Collections.Generic;

namespace Velvovik.ApplicationLayer
{
    public class ApplicationLayerFrame
    {
        public Afn afn { get; set; }
        public byte frameSequenceField { get; set; }

        /// <summary>
        /// Function codes carried in the first header byte. fillByBytes casts the raw byte to this
        /// enum, so an unlisted value still casts and then reaches the default branch.
        /// </summary>
        public enum Afn
        {
            Confirmation_denied = 0x00,
            Reset = 0x01,
            LinkInterfaceDetection = 0x02,
            RelayStationCommand = 0x03,
            SettingParameters = 0x04,
            ControlCommands = 0x05,
            IdentityAuthenticationAndKeyAgreement = 0x06,
            Spare = 0x07,
            TheRequestIsActivelyReportedByTheCascadeTerminal = 0x08,
            RequestTerminalConfiguration = 0x09,
            QueryParameter = 0x0A,
            RequestTaskData = 0x0B,
            Request1TypeOfData_realTimeData = 0x0C,
            Request2TypesOfData_historicalData = 0x0D,
            Request3TypesOfData_eventData = 0x0E,
            FileTransfer = 0x0F,
            DataForwarding = 0x10
        }




        #region functions
        public virtual List<byte> toByteList()
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.pushEnum(afn, ByteBuffer.BeginEnd.end);
            buffer.pushUInt8(frameSequenceField, ByteBuffer.BeginEnd.end);
            return buffer.bytes;
        }

        public static ApplicationLayerFrame fillByBytes(List<byte> bytes)
        {
            ApplicationLayerFrame applicationLayerFrame = new ApplicationLayerFrame();
            ByteBuffer buffer = new ByteBuffer(bytes);
            applicationLayerFrame.afn = (Afn)buffer.popUInt8();
            applicationLayerFrame.frameSequenceField = buffer.popUInt8();
            // Each branch passes in the base object with its header fields already read, and the
            // subclass object the parser returns replaces it.
            switch (applicationLayerFrame.afn)
            {
                case Afn.Confirmation_denied:
                    applicationLayerFrame = ConfirmationDenial.fillByBytes(applicationLayerFrame,buffer.bytes);
                    break;
                case Afn.LinkInterfaceDetection:
                    applicationLayerFrame =LinkInteraceDetection.fillByBytes(applicationLayerFrame, buffer.bytes);
                    break;
                case Afn.DataForwarding:
                    applicationLayerFrame = DataForwarding.fillByBytes(applicationLayerFrame, buffer.bytes);
                    break;
                default:
                    // Reset, parameter, query and every other code without a branch above ends
                    // here, even though it is listed in the enum.
                    throw new Exception("Unknown Receiving Packet Form Solnevik Meter");
            }

            // The subclass parsers pop from this buffer's own list, so what is left here is
            // trailing data that no parser read.
            if (buffer.length > 0)
            {
                throw new Exception("VELVOVIK ApplicationLayer Frame Format problem");
            }
            return applicationLayerFrame;
        }
        #endregion
    }
}
