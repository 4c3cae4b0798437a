/*
 * Carries out the client side of an image transfer to one meter. Each step sends one Get, Set or
 * Action on an object from MeterObjectsInformation through BasicServices.SingleGetSetAction: step
 * 0 enables transfer, step 1 reads the block size, step 2 initiates with identifier and size, step
 * 3 sends blocks, and step 4 checks which blocks arrived and resends the missing ones. Steps 0 to
 * 2 are static and turn exceptions into failed ProgressiveResults. Steps 3 and 4 keep a meter and
 * logger and log each block. Step 4 indexes image.blocks against the meter's status list, so
 * makeImageBlocks must already have run on its Image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Contracts;
using DALRETEC.Atomic.Core;
using DALRETEC.Atomic.Core.Services;
using DALRETEC.Atomic.ImageTransfer.ResultLogger;

namespace DALRETEC.Atomic.ImageTransfer.Phases
{
    public class Step0_Initialization
    {
        private const string TAG ="Step 0 - Setting Image Transfer to Enable";
        /// <summary>
        /// Writes the enable attribute with a Set; success is decided by ResultChecker on the
        /// returned reading.
        /// </summary>
        public static async Task<ProgressiveResult> SetImageTransferEnabled(Meter meter)
        {
            var progResult = new ProgressiveResult(TAG);

            try
            {
                var CD_ImageTransferEnabled = new Capture_Definition
                {
                    class_id = MeterObjectsInformation.COSEM_IMAGE_TRANSFER_ENABLED.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.COSEM_IMAGE_TRANSFER_ENABLED.attribute_id,
                    logical_name = MeterObjectsInformation.COSEM_IMAGE_TRANSFER_ENABLED.instance_id
                };

                // A boolean TLV of length 1 with value 1, which writes true.
                var ImageTransferEnableTLV = new TLV(Data_Formats.Data.boolean,
                    1, 1);

                Core.Services.BasicServices.GetSetAction getSetAction = Core.Services.BasicServices.GetSetAction.Set;

                Reading ImageTransferEnabledReading = new Reading
                {
                    capture_Definition = CD_ImageTransferEnabled,
                    ValueTLV = ImageTransferEnableTLV
                };

                var reading = await BasicServices.SingleGetSetAction(meter, ImageTransferEnabledReading, getSetAction);

                progResult.readingQualities = reading.LatestReadingQualities;
                progResult.success = Common.ResultChecker.SingleCheckSuccess(reading);
            }
            catch (Exception ex)
            {
                progResult.readingQualities.Add(new ReadingQuality(new Error(TAG), ex.Message, SystemIdentifierCode.HE_MDM));
                progResult.success = false;
            }

            return progResult;

        }
    }

    public class Step1_GetImageBlockSize
    {
        private const string TAG = "Step 1 - Get ImageBlockSize";
        /// <summary>
        /// Reads the block size with a Get. Unlike the other steps, success only needs a non-null
        /// value in the returned TLV. On failure or exception the value is 0, which the services
        /// treat as the signal to fall back to their default size.
        /// </summary>
        public static async Task<ProgressiveResult> start(Meter meter)
        {
             
            var progResult = new ProgressiveResult(TAG);

            try
            {
                var CD_ImageBlockSize = new Capture_Definition
                {
                    class_id = MeterObjectsInformation.COSEM_IMAGE_BLOCK_SIZE.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.COSEM_IMAGE_BLOCK_SIZE.attribute_id,
                    logical_name = MeterObjectsInformation.COSEM_IMAGE_BLOCK_SIZE.instance_id
                };
                
                Core.Services.BasicServices.GetSetAction Get_action = Core.Services.BasicServices.GetSetAction.Get;

                Reading ImageBlockSizeReading = new Reading
                {
                    capture_Definition = CD_ImageBlockSize
                };

                var reading = await BasicServices.SingleGetSetAction(meter, ImageBlockSizeReading, Get_action);

                progResult.readingQualities = reading.LatestReadingQualities;
                progResult.success = (reading.ValueTLV != null && reading.ValueTLV.val != null);
                if (progResult.success)
                    progResult.value = Convert.ToUInt32(reading.ValueTLV.val);
                else
                    progResult.value = 0;
            }
            catch (Exception ex)
            {
                progResult.readingQualities.Add(new ReadingQuality(new Error(TAG), ex.Message, SystemIdentifierCode.HE_MDM));
                progResult.success = false;
                progResult.value = 0;
            }

            return progResult;

        }
    }

    public class Step2_ClientInitiateImageTransfer
    {
        private const string TAG = "Step 2 - Client initiates Image transfer";
        /// <summary>
        /// Initiates the transfer with an Action carrying the identifier and the total byte size. A
        /// null identifier throws on Length and is returned as a failed result.
        /// </summary>
        public static async Task<ProgressiveResult> start(Meter meter, string imageIdentifier, uint imageSize)
        {
            var progResult = new ProgressiveResult(TAG);

            try
            {
                var CD_ImageTransferInitiate = new Capture_Definition
                {
                    class_id = MeterObjectsInformation.COSEM_IMAGE_TRANSFER_INITIATE.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.COSEM_IMAGE_TRANSFER_INITIATE.attribute_id,
                    logical_name = MeterObjectsInformation.COSEM_IMAGE_TRANSFER_INITIATE.instance_id
                };

                var tlvStructObjects = new TLV[2];

                // The octet string length is the identifier's character count.
                var tlvImageIdentifier = new TLV(Data_Formats.Data.octet_string, (uint)imageIdentifier.Length, imageIdentifier);
                var tlvImageSize = new TLV(Data_Formats.Data.double_long_unsigned, 4, imageSize);

                // Identifier first and size second is the field order of the structure sent.
                tlvStructObjects[0] = tlvImageIdentifier;
                tlvStructObjects[1] = tlvImageSize;

                var tlvImageTransferInitiate = new TLV(Data_Formats.Data.structure, 2, tlvStructObjects);

                Core.Services.BasicServices.GetSetAction Get_Action_ImageTransferInitiate = Core.Services.BasicServices.GetSetAction.Action;

                Reading ImageTransferInitiateReading = new Reading
                {
                    capture_Definition = CD_ImageTransferInitiate,
                    ValueTLV = tlvImageTransferInitiate
                };

                var reading = await BasicServices.SingleGetSetAction(meter, ImageTransferInitiateReading, Get_Action_ImageTransferInitiate);

                progResult.readingQualities = reading.LatestReadingQualities;
                progResult.success = Common.ResultChecker.SingleCheckSuccess(reading);
            }
            catch (Exception ex)
            {
                progResult.readingQualities.Add(new ReadingQuality(new Error(TAG), ex.Message, SystemIdentifierCode.HE_MDM));
                progResult.success = false;
            }

            return progResult;

        }
    }

    public class Step3_ClientTransferImageBlocks
    {
        private Meter meter;
        private ILoggerImageTransferResults logger;

        public Step3_ClientTransferImageBlocks(Meter meter, ILoggerImageTransferResults logger)
        {
            this.meter = meter;
            this.logger = logger;
        }

        /// <summary>
        /// Sends the blocks one at a time in list order, awaiting each before the next, and logs
        /// each result as not finished. A failed block does not stop the loop, and an exception
        /// ends the loop without being reported further.
        /// </summary>
        public async Task start(List<ImageBlock> imageBlocks)
        {
            try
            {
                for (int i = 0; i < imageBlocks.Count; i++)
                {
                    var progRes = await ImageBlock.transfer(meter, imageBlocks[i]);
                    progRes.info = string.Format("Step 3 - Client transfers ImageBlockNumber {0}",imageBlocks[i].ImageBlockNumber);
                    // The progress uses the zero-based index, so for 4 blocks it runs 0/4 up to
                    // 3/4.
                    progRes.percentageProgress = new PercentageProgress(i, imageBlocks.Count);
                    logger.log(meter, progRes, false);

                }
            }
            catch (System.Exception e)
            {

            }
        }
    }

    public partial class Step4_ClientChecksCompletenessOfImage
    {
        public Meter meter { get; set; }
        public System.Guid guidImageTransferInput { get; set; }
        public ILoggerImageTransferResults logger { get; set; }
        /// <summary>
        /// Shared with the caller, so rebuilding its blocks below also changes what the caller's
        /// Image holds.
        /// </summary>
        private Image image;
        public Step4_ClientChecksCompletenessOfImage(Image image, Meter meter, System.Guid guidImageTransferInput, ILoggerImageTransferResults logger)
        {
            this.meter = meter;
            this.guidImageTransferInput = guidImageTransferInput;
            this.logger = logger;

            this.image = image;
        }

        public enum CompletenessMethdod
        {
            GetImageTransferredBlocksStatus,
            GetImageFirstNotTransferredBlockNumber
        }
        /// <summary>
        /// Only GetImageTransferredBlocksStatus starts a check with retries, labelled step 3 on its
        /// first pass. An unmatched value returns false.
        /// </summary>
        public async Task<bool> start(CompletenessMethdod completenessMethod)
        {
            switch (completenessMethod)
            {
                case CompletenessMethdod.GetImageTransferredBlocksStatus:
                    return await StartMethodGetImageTransferredBlocksStatus(3);
                
                case CompletenessMethdod.GetImageFirstNotTransferredBlockNumber:
                    return await StartMethodGetImageFirstNotTransferredBlockNumber();
            }
            return false;
        }
        /// <summary>
        /// Reads the meter's per-block status list, resends every block marked false, then calls
        /// itself again as step 4 with countOfTry + 1. This repeats until no block is missing
        /// (true) or the retry limit is reached (false). In the service flows this first pass is
        /// what sends the blocks the meter reports missing. Every exception is logged and returned
        /// as false.
        /// </summary>
        private async Task<bool>  StartMethodGetImageTransferredBlocksStatus(int stepnum, int countOfTry = 1)
        {
            try
            {
                var result = await SubPhases.GetImageTransferredBlocksStatus.start(meter);
                result.info = string.Format("Step {0} - Client Gets Image Transferred Blocks Status", stepnum);

                List<bool> BlocksStatus = new List<bool>();
                // A failed read or an empty status list returns false at once without logging.
                if (result.success && ((List<bool>)result.value).Count > 0)
                {
                    BlocksStatus = (List<bool>)result.value;
                    logger.log(meter, result, false);
                }
                else
                    return false;

                var FailedBLocks = new List<ImageBlock>();
                int i = 0;
                try
                {
                    // Entries beyond image.blocks.Count are ignored. A shorter list throws out of
                    // range, which sends control to the re-split path below.
                    for (i = 0; i < image.blocks.Count; i++)
                    {
                        if (BlocksStatus[i] == false)
                            FailedBLocks.Add(image.blocks[i]);
                    }
                }
                catch (System.Exception e1)
                {
                    // Reads the block size again, waiting synchronously with Result, and splits
                    // the image with it before starting over.
                    var sizefromMeter = Step1_GetImageBlockSize.start(meter).Result;
                    logger.log(meter, sizefromMeter, false);
                    uint sizefromMeter1 = System.Convert.ToUInt32(sizefromMeter.value);

                    if (sizefromMeter1 != 0)
                    {
                        image.makeImageBlocks(sizefromMeter1);
                        // The restart resets countOfTry to 1 and the label to step 3.
                        return StartMethodGetImageTransferredBlocksStatus(3).Result;
                    }
                    else
                        throw new System.Exception(e1.Message + string.Format(" at Step {0}",stepnum));
                }

                // Missing blocks are resent, then the check repeats recursively until nothing is
                // missing, at most Step3_4FirmwareUpgradeRetry checks in all.
                if (FailedBLocks.Count > 0)
                {
                    try
                    {
                        await sendBlocks(FailedBLocks, stepnum);
                        // The limit is checked after resending, so the last try resends but never
                        // re-checks. With a limit of 3, calls 1 and 2 recurse and call 3 returns
                        // false.
                        if (countOfTry >= Common.ConfigurableConsts.Step3_4FirmwareUpgradeRetry)
                            return false;
                        return await StartMethodGetImageTransferredBlocksStatus(4, countOfTry + 1);
                    }
                    catch (System.Exception e2) { throw new System.Exception("for paeini FailedBLocks.Count " + FailedBLocks.Count); }
                }
                // Reached only when the status list shows no missing block.
                var step4Ret = new ProgressiveResult(string.Format("Step {0} true returning", stepnum));


                logger.log(meter, step4Ret, false);
                return true;
            }

            catch (System.Exception e)
            {
                // The exception message goes into the logged label, and callers get false instead
                // of an exception.
                var step4Ret = new ProgressiveResult(string.Format("Step {0} false returning2 with catch{1}", stepnum, e.Message));

                logger.log(meter, step4Ret, false);
                return false;
            }
        }

        /// <summary>
        /// Resends the given blocks in order and logs each with the caller's step number. Progress
        /// counts only within this list, and exceptions go up to the caller.
        /// </summary>
        public async Task sendBlocks(List<ImageBlock> FailedBLocks, int stepnum) { 
            for (int i = 0; i < FailedBLocks.Count; i++)
            {
                var progRes = await ImageBlock.transfer(meter, FailedBLocks[i]);
                progRes.info = string.Format("Step {0} - Client transfers ImageBlockNumber {1}", stepnum, FailedBLocks[i].ImageBlockNumber);

                progRes.percentageProgress = new PercentageProgress(i, FailedBLocks.Count);
                logger.log(meter, progRes, false);

            }
        }

    }

}
