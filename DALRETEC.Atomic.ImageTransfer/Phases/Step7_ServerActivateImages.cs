/*
 * Runs the activate step of an image transfer by invoking the image-activate method on the meter
 * and mapping the response to a ProgressiveResult. ResultChecker classifies the reply. A temporary
 * failure goes to Step7TemporaryFailure, which keeps reading the image transfer status until
 * activation is reported as succeeded or failed. Exceptions are caught and stored as a
 * ReadingQuality carrying TAG, so start completes with a result instead of throwing.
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
    public class Step7_ServerActivateImages
    {
        private const string TAG = "Step 7 - Server Activates The Image";
        
        public Meter meter { get; set; }
        public ILoggerImageTransferResults logger { get; set; }


        public Step7_ServerActivateImages(Meter meter, ILoggerImageTransferResults logger)
        {
            this.meter = meter;
            this.logger = logger;
        }
        /// <summary>
        /// Returns success only for an outright Success, or for a temporary failure that resolves
        /// to ActivationSuccessful.
        /// </summary>
        public async Task<ProgressiveResult> start()
        {
            //This will hold our result data
            ProgressiveResult progResult = new ProgressiveResult(TAG);

            try
            {

                //Getting ready  to send the command - we need the class id, the method index and the logical name of the image activate object
                Capture_Definition CD_ImageActive = new Capture_Definition
                {
                    class_id = MeterObjectsInformation.COSEM_IMAGE_ACTIVATE.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.COSEM_IMAGE_ACTIVATE.attribute_id,
                    logical_name = MeterObjectsInformation.COSEM_IMAGE_ACTIVATE.instance_id
                };

                // The same fixed integer TLV as in the verify step is sent as the method's data.
                TLV tlvImageActivate = new TLV(Data_Formats.Data.integer, 1, 0);


                // Unlike the verify step, this call passes an extra argument of 20 to
                // SingleGetSetAction.
                Reading reading = await BasicServices.SingleGetSetAction(this.meter,
                                                                          new Reading()
                                                                          {
                                                                              capture_Definition = CD_ImageActive,
                                                                              ValueTLV = tlvImageActivate
                                                                          },
                                                                          BasicServices.GetSetAction.Action, 20);
                progResult.readingQualities = reading.LatestReadingQualities;
                
                switch (ResultChecker.SinglecheckResult(reading))
                {
                    case ResultChecker.ReadingQualityResults.Success:
                        progResult.success = true;
                        break;
                    // Other_reason, Null and any unlisted result are all final failures with no
                    // retry.
                    case ResultChecker.ReadingQualityResults.Other_reason:
                        progResult.success = false;
                        break;
                    case ResultChecker.ReadingQualityResults.Temporary_failure:
                        // Activation was reported as temporarily failing. The returned result
                        // replaces progResult, including its reading qualities, with the
                        // status-polling outcome.
                        Step7TemporaryFailure step7_tempFailure = new Step7TemporaryFailure(this.meter, this.logger);
                        progResult = await step7_tempFailure.temporaryFailure();
                        break;
                    case ResultChecker.ReadingQualityResults.Null:
                    default:
                        progResult.success = false;
                        break;
                }

            }
            catch(Exception ex)
            {
                // Appends the exception message to the current qualities list, so the failure
                // stays traceable to this step by TAG.
                progResult.readingQualities.Add(new ReadingQuality(new Error(TAG),ex.Message));
                progResult.success = false;
            }

            return progResult;
        }
    }
}
