/*
 * Reads the meter's image transfer status attribute and converts the returned value into the
 * ImageTransferStatus enum. The temporary-failure handlers call Start and switch on this value to
 * decide whether to wait, succeed or fail. A missing value becomes Null, and an exception leaves a
 * failed result with value 0.
 */
using Contracts;
using DALRETEC.Atomic.ImageTransfer.ResultLogger;
using System;
using System.Threading.Tasks;

using DALRETEC.Atomic.Core;
using DALRETEC.Atomic.Core.Services;

namespace DALRETEC.Atomic.ImageTransfer.Phases.SubPhases
{
    public class GetImageTransferStatus
    {
        public const string TAG = "Reading image transfer status";


        /// <summary>
        /// Values 0 to 7 come straight from the byte the meter returns; Null (8) is assigned
        /// locally when no value comes back.
        /// </summary>
        public enum ImageTransferStatus
        {
            TransferNotInitiated = 0,
            TransferInitiated = 1,
            VerificationInitiated = 2,
            VerificationSuccessful = 3,
            VerificationFailed = 4,
            ActivationInitiated = 5,
            ActivationSuccessful = 6,
            ActivationFailed = 7,
            Null = 8
        };


        //This will read the image transfer status - offers status confirmations between various image transfer stages
        public static async Task<ProgressiveResult> Start(Meter meter)
        {

            ProgressiveResult progResult = new ProgressiveResult();

            try
            {
                //Getting ready  to send the command - we need the class id, the attribute index and the logical name of the image transfer status object
                Capture_Definition CD_ImageTransferStatus = new Capture_Definition
                {
                    class_id = MeterObjectsInformation.COSEM_IMAGE_TRANSFER_STATUS.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.COSEM_IMAGE_TRANSFER_STATUS.attribute_id,
                    logical_name = MeterObjectsInformation.COSEM_IMAGE_TRANSFER_STATUS.instance_id
                };


                Reading reading = await BasicServices.SingleGetSetAction(meter,
                                                                        new Reading()
                                                                        {
                                                                            capture_Definition = CD_ImageTransferStatus
                                                                        },
                                                                        BasicServices.GetSetAction.Get, 200);

                progResult.readingQualities = reading.LatestReadingQualities;

                // Success only means that a value was returned; it says nothing about which status
                // that value is.
                progResult.success = reading.ValueTLV.val != null;

                if(reading.ValueTLV.val != null) {
                    // The value is converted to a byte and cast, so a reading of 5 becomes
                    // ActivationInitiated. A byte above 8 yields an unnamed enum value, which the
                    // handlers' default cases treat as failure. A value above 255 makes
                    // Convert.ToByte throw, and that case ends in the catch.
                    progResult.value = (ImageTransferStatus)Convert.ToByte(reading.ValueTLV.val);
                }
                else
                {
                    progResult.value = ImageTransferStatus.Null;
                }
            }
            catch (Exception ex)
            {
                progResult.readingQualities.Add(new ReadingQuality(new Error(TAG), ex.Message));
                progResult.success = false;
                // 0 matches TransferNotInitiated, which both temporary-failure handlers treat as
                // failure.
                progResult.value = 0;
            }

            return progResult;
        }
    }
}
