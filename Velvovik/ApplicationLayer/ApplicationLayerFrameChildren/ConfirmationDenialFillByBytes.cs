/*
 * Decodes a confirmation/denial application-layer frame from its bytes. It keeps the afn and
 * sequence field of the frame already parsed, builds a ConfirmationDenial with them, and fills in
 * the denial data frame from the bytes in order.
 */
using DALRETEC.Atomic.Common;
using Velvovik.ApplicationLayer.Components;
using Velvovik.ApplicationLayer.Components.DataUnitFrames;
using System.Collections.Generic;

namespace Velvovik.ApplicationLayer.ApplicationLayerFrameChildren
{
    public partial class ConfirmationDenial
    {
        /// <summary>
        /// Reads what toByteList writes after afn and sequence: identification, then request afn,
        /// identification and err of the denial data frame.
        /// </summary>
        internal static ApplicationLayerFrame fillByBytes(ApplicationLayerFrame applicationLayerFrame, List<byte> bytes)
        {
            // afn and frameSequenceField come over from the frame passed in, so only the fields
            // after them are read from the bytes here.
            ConfirmationDenial subM = new ConfirmationDenial()
            {
                afn = applicationLayerFrame.afn,
                frameSequenceField = applicationLayerFrame.frameSequenceField,
            };
            var buffer = new ByteBuffer(bytes);
            subM.DataUnitIdentification = DataUnitIdentification.fillByBytes(bytes);
            subM.confirmationDenialDataFrame = new DataFrameConfirmationDenial();
            // The request afn and err are one byte each, cast straight to their enums; a byte that
            // no member defines is kept as its raw number, and no exception is thrown.
            subM.confirmationDenialDataFrame.requestAfn = (Afn)buffer.popUInt8();
            subM.confirmationDenialDataFrame.dataUnitIdentification = DataUnitIdentification.fillByBytes(bytes);
            subM.confirmationDenialDataFrame.err = (DataFrameConfirmationDenial.Err)buffer.popUInt8();
            return subM;
        }
    }
}
