/*
 * Assembles the outgoing application-layer frame for an F1 transparent data-forwarding request. It
 * sets AFN to DataForwarding, a fixed sequence byte 0x71, the F1 data unit identification, an F1
 * request payload built from the caller's identification bytes, and the password as the Pw field.
 */
using Velvovik.ApplicationLayer.ApplicationLayerFrameChildren;
using Velvovik.ApplicationLayer.Components;
using Velvovik.ApplicationLayer.Components.DataUnitFrames.DataFrameDataForwardingChildren;
using System.Collections.Generic;

namespace Velvovik.ApplicationLayer
{
    public class ApplicationLayerFrameBuilder
    {
        public virtual ApplicationLayerFrame createF1TransparentForwarding(List<byte> DataIdentificationBytes, List<byte> password)
        {
            var applicationLayerFrameF1000111 = new DataForwarding();
            applicationLayerFrameF1000111.afn = ApplicationLayerFrame.Afn.DataForwarding;
            applicationLayerFrameF1000111.frameSequenceField = 0x71;
            applicationLayerFrameF1000111.dataUnitIdentification = DataForwarding.F1TransparentForwardingDataUnitIdentification;
            applicationLayerFrameF1000111.dataFrameDataForwarding = F1TransparentForwarding.createF1TransparentForwardingRequest(DataIdentificationBytes);
            // The password list is stored by reference, not copied.
            applicationLayerFrameF1000111.Pw = new AdditionalInfoDomainAux(password);
            return applicationLayerFrameF1000111;
        }

    }
}
