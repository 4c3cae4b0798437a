/*
 * Reads which image blocks the meter has received by getting the transferred-blocks-status
 * attribute. Its bit-string value is converted into booleans with Utility.BitStringToBooleans.
 * Success requires a TLV with a non-null value, and otherwise value is set to null. Exceptions are
 * caught and recorded under TAG.
 */
using Contracts;
using DALRETEC.Atomic.ImageTransfer.ResultLogger;
using System;
using System.Threading.Tasks;

using DALRETEC.Atomic.Core;
using DALRETEC.Atomic.Core.Services;



namespace DALRETEC.Atomic.ImageTransfer.Phases.SubPhases
{
    public class GetImageTransferredBlocksStatus
    {
        public const string TAG = "Reading Image Transferred Blocks Status";
        
        public static async Task<ProgressiveResult> start(Meter meter)
        {

            ProgressiveResult progResult = new ProgressiveResult();

            try
            {

                //Getting ready  to send the command - we need the class id, the attribute index and the logical name of the transferred blocks status object
                Capture_Definition CD_ImageTransferredBlocksStatus = new Capture_Definition
                {
                    class_id = MeterObjectsInformation.COSEM_IMAGE_TRANSFERRED_BLOCKS_STATUS.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.COSEM_IMAGE_TRANSFERRED_BLOCKS_STATUS.attribute_id,
                    logical_name = MeterObjectsInformation.COSEM_IMAGE_TRANSFERRED_BLOCKS_STATUS.instance_id
                };


                Reading reading = await BasicServices.SingleGetSetAction(meter,
                                                                        new Reading()
                                                                        {
                                                                            capture_Definition = CD_ImageTransferredBlocksStatus
                                                                        },
                                                                        BasicServices.GetSetAction.Get);

                progResult.readingQualities = reading.LatestReadingQualities;

                // The TLV itself is checked before its val, so a reply with no TLV counts as a
                // failure instead of throwing.
                progResult.success = reading.ValueTLV != null &&  reading.ValueTLV.val != null ;

                if (progResult.success)
                {
                    // The value is cast to string, so a reply holding any other type throws
                    // InvalidCastException and is reported through the catch block, which leaves
                    // value unchanged.
                    progResult.value = Utility.BitStringToBooleans((string)reading.ValueTLV.val);
                }
                else
                {
                    progResult.value = null;
                }
            }
            catch (Exception ex)
            {
                progResult.readingQualities.Add(new ReadingQuality(new Error(TAG), ex.Message));
                progResult.success = false;
            }

            return progResult;
        }
    }
}
