/*
 * Asks the meter which image block it still lacks, resends the blocks from that one on, and asks
 * again until the meter reports none missing. Each answer is logged as a ProgressiveResult under
 * the step's tag. A failed read or any exception ends the check with false.
 */
using System;
using System.Threading.Tasks;
using Contracts;
using DALRETEC.Atomic.Core;
using DALRETEC.Atomic.Core.Services;

namespace DALRETEC.Atomic.ImageTransfer.Phases
{
    public partial class Step4_ClientChecksCompletenessOfImage
    {
        private const string TAG_FirstNotTransferred = "Step 4 - Client Gets Image First Not Transferred Block Number";

        /// <summary>
        /// Reads the meter's image first not transferred block number. A number at or above the
        /// block count means the meter holds every block; otherwise the blocks from that number on
        /// are sent and the check repeats until nothing is missing.
        /// </summary>
        private async Task<bool> StartMethodGetImageFirstNotTransferredBlockNumber()
        {
            try
            {
                // The meter object is addressed by its COSEM class id, attribute index and logical
                // name.
                var CD_ImageFirstNotTransferredBlockNumber = new Capture_Definition
                {
                    class_id = MeterObjectsInformation.COSEM_IMAGE_FIRST_NOT_TRANSFERRED_BLOCK_NUMBER.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.COSEM_IMAGE_FIRST_NOT_TRANSFERRED_BLOCK_NUMBER.attribute_id,
                    logical_name = MeterObjectsInformation.COSEM_IMAGE_FIRST_NOT_TRANSFERRED_BLOCK_NUMBER.instance_id
                };

                Reading reading = await BasicServices.SingleGetSetAction(meter,
                                                                        new Reading()
                                                                        {
                                                                            capture_Definition = CD_ImageFirstNotTransferredBlockNumber
                                                                        },
                                                                        BasicServices.GetSetAction.Get);

                var result = new ProgressiveResult(TAG_FirstNotTransferred);
                result.readingQualities = reading.LatestReadingQualities;
                // Success needs both a decoded value and its inner val; a missing one counts as a
                // failed read.
                result.success = reading.ValueTLV != null && reading.ValueTLV.val != null;
                // A failed read returns false, and the caller's loop repeats the check.
                if (!result.success)
                    return false;

                // A non-numeric or negative value makes Convert.ToUInt32 throw, which the catch
                // turns into false.
                uint firstNotTransferred = Convert.ToUInt32(reading.ValueTLV.val);
                result.value = firstNotTransferred;
                logger.log(meter, result, false);

                // The number is used as a zero-based list index. With 100 blocks and a reported
                // 97, GetRange(97, 3) resends blocks 97, 98 and 99.
                if (firstNotTransferred < image.blocks.Count)
                {
                    await sendBlocks(image.blocks.GetRange((int)firstNotTransferred, image.blocks.Count - (int)firstNotTransferred), 4);
                    // The outcome is that of the latest check, so true is returned only once the
                    // meter reports a number at or above the block count.
                    return await StartMethodGetImageFirstNotTransferredBlockNumber();
                }

                logger.log(meter, new ProgressiveResult("Step 4 true returning"), false);
                return true;
            }
            catch (Exception e)
            {
                // Exceptions from the read, the conversion or the resending all end here. The
                // message is appended to the text with no separator.
                logger.log(meter, new ProgressiveResult("Step 4 false returning with catch" + e.Message), false);
                return false;
            }
        }
    }
}
