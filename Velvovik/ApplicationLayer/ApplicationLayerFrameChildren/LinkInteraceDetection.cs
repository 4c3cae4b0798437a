/*
 * Parsed form of a link-interface-detection frame. fillByBytes copies AFN and sequence from the
 * base header already read into a new instance. It then reads four data unit identification bytes
 * from the remaining list, which removes them, so the caller's trailing-data check sees only the
 * bytes that follow.
 */
using DALRETEC.Atomic.Common;
using Velvovik.ApplicationLayer.Components;
using System.Collections.Generic;

namespace Velvovik.ApplicationLayer.ApplicationLayerFrameChildren
{
    public class LinkInteraceDetection : ApplicationLayerFrame
    {

        

        public DataUnitIdentification DataUnitIdentification { get; set; }

        #region FrameFormat
        public override List<byte> toByteList()
        {
            return new List<byte>
            {

            };
        }
        #endregion

        internal static ApplicationLayerFrame fillByBytes(ApplicationLayerFrame applicationLayerFrame, List<byte> bytes)
        {
            LinkInteraceDetection subM = new LinkInteraceDetection(){
                afn = applicationLayerFrame.afn,
                frameSequenceField = applicationLayerFrame.frameSequenceField,
            };
            subM.DataUnitIdentification = DataUnitIdentification.fillByBytes(bytes);
            return subM;
        }
    }
}
