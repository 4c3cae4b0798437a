/*
 * Runs the verify step of an image transfer by invoking the image-verify method on the meter and
 * turning the outcome into a ProgressiveResult. ResultChecker sorts the reply into success, plain
 * failure or temporary failure. A temporary failure hands control to Step5TemporaryFailure, which
 * keeps reading the image transfer status until verification settles. Any exception is caught and
 * recorded as a ReadingQuality tagged with TAG, so Start returns a result instead of throwing.
 */
using Contracts;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core;
using DALRETEC.Atomic.Core.Services;
using DALRETEC.Atomic.ImageTransfer.Phases.SubPhases;
using DALRETEC.Atomic.ImageTransfer.ResultLogger;
using System;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.ImageTransfer.Phases
{
    public class Step5_ServerVerifiesImage
    {
        public const string TAG = "Step 5 - Server Verifies The Image";

        public Meter meter { get; set; }
        public ILoggerImageTransferResults logger { get; set; }

        public Step5_ServerVerifiesImage(Meter meter, ILoggerImageTransferResults logger)
        {
            this.meter = meter;
            this.logger = logger;
        }

        /// <summary>
        /// Gives success true only when the action succeeds outright, or when a temporary failure
        /// later resolves to VerificationSuccessful.
        /// </summary>
        public async Task<ProgressiveResult> Start()
        {  
            //This will hold our result data
            ProgressiveResult progResult = new ProgressiveResult(TAG);

            try
            {

                //Getting ready  to send the command - we need the class id, the method index and the logical name of the image verify object
                Capture_Definition CD_ImageVerify = new Capture_Definition
                {
                    class_id = MeterObjectsInformation.COSEM_IMAGE_VERIFY.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.COSEM_IMAGE_VERIFY.attribute_id,
                    logical_name = MeterObjectsInformation.COSEM_IMAGE_VERIFY.instance_id
                };

                // The action's data is a fixed integer-typed TLV built from (1, 0); the activate
                // step sends the same value.
                TLV tlvImageVerify = new TLV(Data_Formats.Data.integer, 1, 0);
                
                Reading reading = await BasicServices.SingleGetSetAction(this.meter,
                                                                          new Reading()
                                                                          {
                                                                              capture_Definition = CD_ImageVerify,
                                                                              ValueTLV = tlvImageVerify
                                                                          },
                                                                          BasicServices.GetSetAction.Action);
                // Keeps the meter's reading qualities with the result; the catch block below
                // appends to this same list.
                progResult.readingQualities = reading.LatestReadingQualities;


                switch (ResultChecker.SinglecheckResult(reading))
                {
                    case ResultChecker.ReadingQualityResults.Success:
                        progResult.success = true;
                        break;
                    case ResultChecker.ReadingQualityResults.Other_reason:
                        progResult.success = false;
                        break;
                    // The meter has started verifying but not finished. The sub-phase's result
                    // replaces progResult completely, so its info, qualities and success come from
                    // the status polling, not from this action.
                    case ResultChecker.ReadingQualityResults.Temporary_failure:

                        Step5TemporaryFailure step5TempFailure = new Step5TemporaryFailure(this.meter, this.logger);
                        progResult = await step5TempFailure.temporaryFailure();
                        break;
                    case ResultChecker.ReadingQualityResults.Null:
                    default:
                        progResult.success = false;
                        break;
                }

            }
            catch (Exception ex)
            {
                // Exceptions from building or sending the command end here; the message is
                // appended to whatever qualities were already attached.
                progResult.readingQualities.Add(new ReadingQuality(new Error(TAG), ex.Message));
                progResult.success = false;
            }

            return progResult;

        }
    }
}
