/*
 * Handles a temporary failure during image activation by polling the image transfer status after
 * the activate action was reported as temporarily failing. An ActivationInitiated status causes a
 * three-second wait, an interim log entry with totallyFinished false, and a recursive retry.
 * ActivationSuccessful gives success, and all other statuses give failure.
 */
using Contracts;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core;
using DALRETEC.Atomic.Core.Services;
using DALRETEC.Atomic.ImageTransfer.ResultLogger;
using System;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.ImageTransfer.Phases.SubPhases
{
    public class Step7TemporaryFailure
    {
        private const string TAG = "Step 7 - Temporary Failure while Server activates The Image";

        public Meter meter { get; set; }
        public ILoggerImageTransferResults logger { get; set; }

        public Step7TemporaryFailure(Meter meter, ILoggerImageTransferResults logger)
        {
            this.meter = meter;
            this.logger = logger;
        }
        public async Task<ProgressiveResult> temporaryFailure()
        {

            //This will hold our result data
            ProgressiveResult progResult = new ProgressiveResult();

            try
            {
                // Replaces the starting result with the status reading, then tags it with this
                // class's TAG so the logs show the sub-phase.
                progResult = await GetImageTransferStatus.Start(meter);
                progResult.info = TAG;

                //BlueBook Page 416 --> at 7 after activation phase ended in failure
                switch ((GetImageTransferStatus.ImageTransferStatus)progResult.value)
                {
                    case GetImageTransferStatus.ImageTransferStatus.ActivationInitiated:
                        // Spaces the status reads three seconds apart while activation is still
                        // running; the deeper call's result is passed back unchanged.
                        await Task.Delay(3000);
                        var step7TempFailure = new ProgressiveResult("Step 7 Verification Initiated");
                        logger.log(meter, step7TempFailure, false);
                        return await temporaryFailure();
                    case GetImageTransferStatus.ImageTransferStatus.ActivationSuccessful:
                        progResult.success = true;
                        return progResult;
                    case GetImageTransferStatus.ImageTransferStatus.ActivationFailed:
                        progResult.success = false;
                        return progResult;
                    // Covers statuses from earlier phases, such as VerificationSuccessful, as well
                    // as Null.
                    default:
                        progResult.success = false;
                        return progResult;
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
