/*
 * Creates complete data-link frames ready for toByteList. Each method sets the address and a fixed
 * control byte and attaches an application-layer frame. createDataForwarding delegates the payload
 * to ApplicationLayerFrameBuilder, while createConfirmationDenial builds a denial frame inline and
 * passes the caller's sequence byte through unchanged.
 */
using Velvovik.ApplicationLayer;
using Velvovik.ApplicationLayer.ApplicationLayerFrameChildren;
using Velvovik.ApplicationLayer.Components.DataUnitFrames;
using System.Collections.Generic;

namespace Velvovik.DataLink
{
    public class DataLinkFrameBuilder
    {
        public virtual DataLinkFrameFormat createDataForwarding(string address, List<byte> DataIdentificationBytes, List<byte> password)
        {
            var frame = new DataLinkFrameFormat();
            frame.address = address;
            frame.controlDomain = 0x4A; //1001010                                             //S:0x4A|R:0x0B
            var applicationLayerFrameBuilder = new ApplicationLayerFrameBuilder();
            // The password becomes the Pw field of the forwarding frame.
            frame.applicationLayer = applicationLayerFrameBuilder.createF1TransparentForwarding(DataIdentificationBytes, password);
            return frame;
        }

        public virtual DataLinkFrameFormat createConfirmationDenial(string address, byte frameSequence)
        {

            var frame = new DataLinkFrameFormat();
            frame.address = address;
            frame.controlDomain = 0x0B;//00001011          
            // The denial names LinkInterfaceDetection as the request it answers and reports
            // Err.correct. It uses the shared static identification object for both the frame and
            // its data frame.
            frame.applicationLayer = new ConfirmationDenial()
            {
                DataUnitIdentification = ConfirmationDenial.ConfirmationDenialDataUnitIdentification,
                frameSequenceField = frameSequence,
                afn = ApplicationLayerFrame.Afn.Confirmation_denied,
                confirmationDenialDataFrame = new DataFrameConfirmationDenial()
                {
                    requestAfn = ApplicationLayerFrame.Afn.LinkInterfaceDetection,
                    dataUnitIdentification = ConfirmationDenial.ConfirmationDenialDataUnitIdentification,
                    err = DataFrameConfirmationDenial.Err.correct
                }
            };

            return frame;
        }
    }
}
