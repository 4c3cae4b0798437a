/*
 * Runs image transfer over many meters. ImageTransferServices builds one Image from the input
 * firmware and starts one background task per meter, each using the IImageTransfer returned by
 * CreateImageTransfer. Fid2ImageTransfer drives one meter in three ways: the full chain of steps
 * 0–2, repeated step 4 checks, verification and activation; block sending only; or verification
 * and activation only. Intermediate results are logged with totallyFinished false. A flow ends by
 * logging a result with true, whether a step fails, the chain completes, or an exception is
 * caught.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Contracts;
using DALRETEC.Atomic.ImageTransfer.Phases;
using DALRETEC.Atomic.ImageTransfer.ResultLogger;

namespace DALRETEC.Atomic.ImageTransfer.Services
{
    /// <summary>
    /// All meters share the input, the logger and the Image passed in. Per-meter block lists are
    /// built on separate Image objects.
    /// </summary>
    public class Fid2ImageTransfer : IImageTransfer
    {
        public ILoggerImageTransferResults logger { get; set; }
        public ImageTransferInput imageTransferInput { get; set; }
        public Image image { get; set; }

        public Fid2ImageTransfer(ImageTransferInput imageTransferInput, ILoggerImageTransferResults logger, Image image)
        {
            this.logger = logger;
            this.imageTransferInput = imageTransferInput;
            this.image = image;
        }

        /// <summary>
        /// Verifies the image (step 5), then activates it immediately or schedules activation by
        /// the meter's entry in meterActivationInfos. A failed verification is the final log and
        /// ends the flow.
        /// </summary>
        public async Task MeterActivateImage(ImageTransferResultDetail imageTransferResultDetail)
        {
            try{
                var Step5_ProgResult = await new Step5_ServerVerifiesImage(imageTransferResultDetail.meter, logger).Start();
                if (!Step5_ProgResult.success)
                {
                    logger.log(imageTransferResultDetail.meter, Step5_ProgResult, true);
                    return;
                }
                logger.log(imageTransferResultDetail.meter, Step5_ProgResult, false);
                // Task.Delay pauses only this meter's task, not a thread.
                await Task.Delay(System.TimeSpan.FromSeconds(10));

                // FirstOrDefault returns null when this meter has no activation entry, and the
                // next line then throws into the catch, which logs a failed final result.
                var activationInfo = imageTransferInput.meterActivationInfos.FirstOrDefault(ma => ma.meter == imageTransferResultDetail.meter);
                ProgressiveResult Step7_ProgResult;
                // The matched entry decides between immediate activation and setting the given
                // activation times.
                if (activationInfo.immediately)
                {
                    Step7_ProgResult = await new Step7_ServerActivateImages(imageTransferResultDetail.meter, logger).start();
                }
                else
                {
                    Step7_ProgResult = await new Step7_ServerSetImageActivationTime(imageTransferResultDetail.meter, logger).start(activationInfo.activationTimes);
                }

                logger.log(imageTransferResultDetail.meter, Step7_ProgResult, true);
            }
            catch (System.Exception e)
            {
                // Any exception in this flow is logged under the "Step 7 " label, even when an
                // earlier step threw.
                var failRet = new ProgressiveResult("Step 7 ");
                failRet.success = false;
                logger.log(imageTransferResultDetail.meter, failRet, true);
            }
        }

        /// <summary>
        /// Runs steps 0–2 and the completeness loop but no verification or activation. The final
        /// log carries the loop's outcome.
        /// </summary>
        public async Task MeterSendImageBlocks(ImageTransferResultDetail imageTransferResultDetail)
        {
            try
            {
                var Step0progResult = await Step0_Initialization.SetImageTransferEnabled(imageTransferResultDetail.meter);
                if (!Step0progResult.success)
                {
                    logger.log(imageTransferResultDetail.meter, Step0progResult, true);
                    return;
                }
                logger.log(imageTransferResultDetail.meter, Step0progResult,false);

                var Step1ProgResult = await Step1_GetImageBlockSize.start(imageTransferResultDetail.meter);
                logger.log(imageTransferResultDetail.meter, Step1ProgResult, false);
                // Step 1 reports 0 on failure, which selects the 460-byte default. Example: a
                // 1000-byte image becomes blocks of 460, 460 and 80 bytes; a reported size of 200
                // gives five 200-byte blocks.
                uint sizefromMeter = System.Convert.ToUInt32(Step1ProgResult.value);
                uint blocksize;
                if (sizefromMeter != 0)
                    blocksize = sizefromMeter;
                else
                    blocksize = 460;

                // Blocks are built on an Image owned by this meter's transfer, so each meter keeps
                // its own block size.
                var meterImage = new Image(image.imageBytes, image.imageIdentifier);
                // Step 4 reads these blocks from meterImage, so this call must come before the
                // loop.
                meterImage.makeImageBlocks(blocksize);

                var Step2progResult = await Step2_ClientInitiateImageTransfer.start(imageTransferResultDetail.meter, meterImage.imageIdentifier, meterImage.imageSize);
                if (!Step2progResult.success)
                {
                    logger.log(imageTransferResultDetail.meter, Step2progResult, true);
                    return;
                }
                logger.log(imageTransferResultDetail.meter, Step2progResult, false);

                // countOfTry bounds the loop: it repeats until the check returns true or
                // Step3_4FirmwareUpgradeRetry checks have failed.
                int countOfTry = 0;
                bool result;
                // Each start can itself resend and re-check up to Step3_4FirmwareUpgradeRetry
                // times. With a limit of 3, that allows up to 3 outer passes of up to 3 status
                // reads each. Every pass builds a new checker on the same meterImage.
                do
                {
                       result = await new Step4_ClientChecksCompletenessOfImage(meterImage, imageTransferResultDetail.meter, imageTransferInput.guidImageTransferInput, logger).
                            start(Step4_ClientChecksCompletenessOfImage.CompletenessMethdod.GetImageTransferredBlocksStatus);
                    countOfTry++;
                } while (!result && countOfTry < Common.ConfigurableConsts.Step3_4FirmwareUpgradeRetry);
                var step4Ret = new ProgressiveResult("Step 4 ");

                step4Ret.success = result;

                logger.log(imageTransferResultDetail.meter, step4Ret, true);
            }
            catch (System.Exception)
            {
                // An exception is logged as a failed final step 4 result.
                var failRet = new ProgressiveResult("Step 4 ");
                failRet.success = false;
                logger.log(imageTransferResultDetail.meter, failRet, true);
            }
        }

        /// <summary>
        /// Full chain for one meter. Each failed step is logged as final and ends the flow, so
        /// steps 5 and 7 run only when every block is reported received.
        /// </summary>
        public async Task MeterImageTransfer(ImageTransferResultDetail imageTransferResultDetail)
        {
            try{
            var Step0progResult = await Step0_Initialization.SetImageTransferEnabled(imageTransferResultDetail.meter);
            if (!Step0progResult.success)
            {
                    logger.log(imageTransferResultDetail.meter, Step0progResult, true);
                    return;
            }
                logger.log(imageTransferResultDetail.meter, Step0progResult,false);

                var Step1ProgResult =await Step1_GetImageBlockSize.start(imageTransferResultDetail.meter);
                logger.log(imageTransferResultDetail.meter, Step1ProgResult, false);
                // As in MeterSendImageBlocks, a size of 0 from step 1 falls back to 460.
                uint sizefromMeter = System.Convert.ToUInt32(Step1ProgResult.value);
                uint blocksize;
                if (sizefromMeter != 0)
                    blocksize = sizefromMeter;
                else
                    blocksize = 460;

                // imageBlocks is not used directly; step 4 reads the blocks from this meter's Image.
                var meterImage = new Image(image.imageBytes, image.imageIdentifier);
                var imageBlocks = meterImage.makeImageBlocks(blocksize);

                    var Step2progResult = await Step2_ClientInitiateImageTransfer.start(imageTransferResultDetail.meter, meterImage.imageIdentifier, meterImage.imageSize);
                if (!Step2progResult.success)
                {
                    logger.log(imageTransferResultDetail.meter, Step2progResult, true);
                    return;
                }
                logger.log(imageTransferResultDetail.meter, Step2progResult, false);


                // One checker is reused across passes. Its state is the same meterImage either
                // way.
                var Step4 = new Step4_ClientChecksCompletenessOfImage(meterImage, imageTransferResultDetail.meter, imageTransferInput.guidImageTransferInput, logger);
                    bool result;
                    int countOfTry = 0;
                    // Loops until every block is reported received, at most Step3_4FirmwareUpgradeRetry times.
                    do
                    {
                         result = await Step4.start(Step4_ClientChecksCompletenessOfImage.CompletenessMethdod.GetImageTransferredBlocksStatus);
                         countOfTry++;
                    } while (!result && countOfTry < Common.ConfigurableConsts.Step3_4FirmwareUpgradeRetry);

                    var step4Ret=new ProgressiveResult("Step 4 ");

                    step4Ret.success = result;
                    if (!result)
                    {
                        logger.log(imageTransferResultDetail.meter, step4Ret, true);
                        return;
                    }

                    logger.log(imageTransferResultDetail.meter, step4Ret, false);
                
                var Step5_ProgResult = await new Step5_ServerVerifiesImage(imageTransferResultDetail.meter, logger).Start();
                if (!Step5_ProgResult.success)
                {
                    logger.log(imageTransferResultDetail.meter, Step5_ProgResult, true);
                    return;
                }
                logger.log(imageTransferResultDetail.meter, Step5_ProgResult, false);

                // Unlike MeterActivateImage, activation follows verification with no delay. A
                // meter without an entry makes activationInfo null, and the NullReferenceException
                // lands in the catch below.
                var activationInfo = imageTransferInput.meterActivationInfos.FirstOrDefault(ma => ma.meter == imageTransferResultDetail.meter);
                ProgressiveResult Step7_ProgResult;
                if (activationInfo.immediately)
                {
                    Step7_ProgResult = await new Step7_ServerActivateImages(imageTransferResultDetail.meter, logger).start();
                }
                else
                {
                    Step7_ProgResult = await new Step7_ServerSetImageActivationTime(imageTransferResultDetail.meter, logger).start(activationInfo.activationTimes);
                }

                logger.log(imageTransferResultDetail.meter, Step7_ProgResult, true);
            }
            catch (System.Exception)
            {
                // Any exception here is logged under the "Transfer " label as a failed final
                // result.
                var failRet = new ProgressiveResult("Transfer ");
                failRet.success = false;
                logger.log(imageTransferResultDetail.meter, failRet, true);
            }
        }
    }

    public class ImageTransferServices
    {
        public ImageTransferInput imageTransferInput { get; set; }
        public Image image { get; set; }
        public ILoggerImageTransferResults logger { get; set; }

        /// <summary>
        /// The image and its checksum are built once here and shared by every meter's transfer.
        /// </summary>
        public ImageTransferServices(ImageTransferInput imageTransferInput)
        {
            this.imageTransferInput = imageTransferInput;
            string imageIdentifier = imageTransferInput.firmware.imageIdentifier;
            List<byte> imageBytes = imageTransferInput.firmware.imageBytes;
            image = new Image(imageBytes, imageIdentifier);
        }

        /// <summary>
        /// Each meter gets a Task.Run that is not awaited, so this returns once all tasks are
        /// queued, and outcomes arrive only through the logger. CreateImageTransfer runs inside
        /// each task, so it reads the logger property when that task starts.
        /// </summary>
        public async Task MetersAsyncImageTransfer(ImageTransferResults imageTransferResults)
        {
            logger = new AsyncLoggerImageTransferResults(imageTransferInput.guidImageTransferInput);
            foreach (var imageTransferResultDetail in imageTransferResults.imageTransferResultDetails)
                Task.Run(async () => await CreateImageTransfer(imageTransferResultDetail.meter.Name).MeterImageTransfer(imageTransferResultDetail));

        }
        /// <summary>
        /// Same fan-out as MetersAsyncImageTransfer, running only the block-sending flow for each
        /// meter.
        /// </summary>
        public async Task MetersAsyncSendImageBlocks(ImageTransferResults imageTransferResults)
        {
            logger = new AsyncLoggerImageTransferResults(imageTransferInput.guidImageTransferInput);
            foreach (var imageTransferResultDetail in imageTransferResults.imageTransferResultDetails)
                Task.Run(async () => await CreateImageTransfer(imageTransferResultDetail.meter.Name).MeterSendImageBlocks(imageTransferResultDetail));
        }
        /// <summary>
        /// Same fan-out, running only verification and activation for each meter.
        /// </summary>
        public async Task MetersAsyncActivateImage(ImageTransferResults imageTransferResults)
        {
            logger = new AsyncLoggerImageTransferResults(imageTransferInput.guidImageTransferInput);
            foreach (var imageTransferResultDetail in imageTransferResults.imageTransferResultDetails)
                Task.Run(async () => await CreateImageTransfer(imageTransferResultDetail.meter.Name).MeterActivateImage(imageTransferResultDetail));
        }

        /// <summary>
        /// Virtual so a subclass can choose the transfer by meter name. This version returns a
        /// Fid2ImageTransfer with the same input, logger and image for every meter.
        /// </summary>
        public virtual IImageTransfer CreateImageTransfer(string metername)
        {
            return new Fid2ImageTransfer(imageTransferInput, logger, image);
        }
    }
}
