/*
 * Handles a temporary failure during image verification by polling the meter's image transfer
 * status. While the status stays VerificationInitiated, it waits three seconds, logs an interim
 * entry that is not marked finished, and calls itself again. VerificationSuccessful ends with
 * success, and every other status ends with failure.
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
    public class Step5TemporaryFailure
    {
        public const string TAG = "Step 5 - Temporary Failure while Server Verifies The Image";

        public Meter meter { get; set; }
        public ILoggerImageTransferResults logger { get; set; }

        public Step5TemporaryFailure(Meter meter, ILoggerImageTransferResults logger)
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
                // The fresh status result becomes the object returned, so its reading qualities
                // describe the last status read; info is then overwritten with TAG.
                progResult = await GetImageTransferStatus.Start(meter);
                progResult.info = TAG;

                //BlueBook Page 416 --> at 5 after verification phase ended in failure
                switch ((GetImageTransferStatus.ImageTransferStatus)progResult.value)
                {
                    case GetImageTransferStatus.ImageTransferStatus.VerificationInitiated:
                        await Task.Delay(3000);
                        var step5TempFailure = new ProgressiveResult("Step 5 Verification Initiated");
                        logger.log(meter, step5TempFailure, false);
                        // Each pass re-reads the status. The recursion ends only when the meter
                        // reports a status other than VerificationInitiated, and the deepest
                        // call's result is returned unchanged.
                        return await temporaryFailure();
                    case GetImageTransferStatus.ImageTransferStatus.VerificationSuccessful:
                        progResult.success = true;
                        return progResult;
                    case GetImageTransferStatus.ImageTransferStatus.VerificationFailed:
                        progResult.success = false;
                        return progResult;
                    // This covers Null (no value read) and also TransferNotInitiated, which is the
                    // value set when the status read threw.
                    default:
                        progResult.success = false;
                        return progResult;
                }
            }
            catch(Exception ex)
            {
                progResult.readingQualities.Add(new ReadingQuality(new Error(TAG), ex.Message));
                progResult.success = false;
            }

            return progResult;


        }

    }
} 
