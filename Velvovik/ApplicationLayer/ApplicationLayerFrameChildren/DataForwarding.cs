/*
 * Builds and parses the data-forwarding application frame. On send, toByteList appends the
 * identification, the forwarding data frame and an optional password after the base afn and
 * sequence bytes. On receive, ApplicationLayerFrame.fillByBytes has already read afn and sequence
 * and passes them in with the remaining bytes. The static fillByBytes here then reads the
 * identification and sends only P 0 with F 1 to the transparent forwarding parser.
 */
using DALRETEC.Atomic.Common;
using Velvovik.ApplicationLayer.Components;
using Velvovik.ApplicationLayer.Components.DataUnitFrames;
using Velvovik.ApplicationLayer.Components.DataUnitFrames.DataFrameDataForwardingChildren;
using System;
using System.Collections.Generic;

namespace Velvovik.ApplicationLayer.ApplicationLayerFrameChildren
{
    public class DataForwarding : ApplicationLayerFrame
    {
        /// <summary>
        /// Shared static identification giving P 0 and F 1, the only combination fillByBytes
        /// accepts.
        /// </summary>
        public static DataUnitIdentification F1TransparentForwardingDataUnitIdentification = new DataUnitIdentification()
        {
            DA1 = 0x00,
            DA2=0x00,
            DT1=0x01,
            DT2=0x00
        };



        public DataUnitIdentification dataUnitIdentification { get; set; }
        public DataFrameDataForwarding dataFrameDataForwarding { get; set; }
        public AdditionalInfoDomainAux Pw { get; set; }

        #region FrameFormat
        /// <summary>
        /// The password is left out when Pw is null.
        /// </summary>
        public override List<byte> toByteList()
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.pushBytes(base.toByteList(), ByteBuffer.BeginEnd.end);
            // The identification comes before the data frame, the same order in which fillByBytes
            // reads them back.
            buffer.pushBytes(dataUnitIdentification.toByteList(), ByteBuffer.BeginEnd.end);
            buffer.pushBytes(dataFrameDataForwarding.toByteList(), ByteBuffer.BeginEnd.end);
            if(Pw != null)
                buffer.pushBytes(Pw.toByteList(), ByteBuffer.BeginEnd.end);
            return buffer.bytes;
        }
        #endregion

        internal static ApplicationLayerFrame fillByBytes(ApplicationLayerFrame applicationLayerFrame, List<byte> bytes)
        {
            // A new DataForwarding is built because the base parser has already popped afn and
            // sequence, and this object replaces the caller's base frame.
            DataForwarding dataforwarding = new DataForwarding()
            {
                afn = applicationLayerFrame.afn,
                frameSequenceField = applicationLayerFrame.frameSequenceField,
            };
            // The identification is read from the start of the bytes, and the F1 parser below
            // reads that same list again from its start.
            dataforwarding.dataUnitIdentification = DataUnitIdentification.fillByBytes(bytes);
            // getF and getP throw for identification bytes they cannot decode, such as a zero DT1,
            // so a malformed identification fails here, before the dispatch below.
            var itF = dataforwarding.dataUnitIdentification.getF();
            var itP = dataforwarding.dataUnitIdentification.getP();

            if(itF == 0x01 &&itP ==  0x00)
            {
                dataforwarding.dataFrameDataForwarding = F1TransparentForwarding.fillByBytes(bytes);
            }
            else {
                throw new Exception("Unknown Data Forwarding in Solnevik Meter");
            }

            return dataforwarding;

        }
    }   
}
