/*
 * Writes the image activation schedule to the meter. Each activation-time string becomes a
 * date/time pair of a single-action-schedule execution time, and the result is sent with a Set.
 * The entries are built in the caller's order, serialized to one TLV and written to the
 * scheduler's execution-time attribute in a single request. Success is decided by
 * ResultChecker.SingleCheckSuccess alone, with no temporary-failure handling. Exceptions,
 * including parse failures, are caught and recorded under TAG.
 */
using Contracts;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core;
using DALRETEC.Atomic.Core.Services;
using DALRETEC.Atomic.ImageTransfer.ResultLogger;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.ImageTransfer.Phases
{
    public class Step7_ServerSetImageActivationTime
    {
        public const string TAG = "Step 7 - Server Sets Image Activation Time";

        public Meter meter { get; set; }
        public ILoggerImageTransferResults logger { get; set; }

        public Step7_ServerSetImageActivationTime(Meter meter, ILoggerImageTransferResults logger)
        {
            this.meter = meter;
            this.logger = logger;
        }

        /// <summary>
        /// Each entry in ActivationTimes must be a string that both HE_Date.ParseWildCarded and
        /// HE_Time.ParseWildCarded accept. An empty list still sends a schedule with no entries.
        /// </summary>
        public async Task<ProgressiveResult> start(List<string> ActivationTimes)
        {
            //This will hold our result data
            ProgressiveResult progResult = new ProgressiveResult(TAG);

            try
            {
                //Getting ready  to send the command - we need the class id, the attribute index and the logical name of the activation scheduler execution time
                Capture_Definition CD_ImageTransferActivationSchedulerExecTime = new Capture_Definition
                {
                    class_id = MeterObjectsInformation.IMAGE_TRANSFER_ACTIVATION_SCHEDULER_EXECUTION_TIME.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.IMAGE_TRANSFER_ACTIVATION_SCHEDULER_EXECUTION_TIME.attribute_id,
                    logical_name = MeterObjectsInformation.IMAGE_TRANSFER_ACTIVATION_SCHEDULER_EXECUTION_TIME.instance_id
                };

                Core.Model.BlueBookModels.SingleActionSchedule.ExecutionTime executionTime = new Core.Model.BlueBookModels.SingleActionSchedule.ExecutionTime();

                List<Core.Model.BlueBookModels.SingleActionSchedule.ExecutionTimeDate> exxecutionTimeDates = new List<Core.Model.BlueBookModels.SingleActionSchedule.ExecutionTimeDate>();

                foreach (string ActivationTime in ActivationTimes)
                {
                    // The same string is parsed twice, once for its date part and once for its
                    // time part, so one string yields one execution entry.
                    exxecutionTimeDates.Add(new Core.Model.BlueBookModels.SingleActionSchedule.ExecutionTimeDate
                    {
                        date = HE_Date.ParseWildCarded(ActivationTime),
                        time = HE_Time.ParseWildCarded(ActivationTime)
                    });
                }

                executionTime.executionTimeDates = exxecutionTimeDates;


                // This is a Set, not an Action: the schedule is written as an attribute value, and
                // the index taken from MeterObjectsInformation is used as an attribute index.
                Reading reading = await BasicServices.SingleGetSetAction(this.meter,
                                                                        new Reading()
                                                                        {
                                                                            capture_Definition = CD_ImageTransferActivationSchedulerExecTime,
                                                                            ValueTLV = executionTime.toTLV()
                                                                        },
                                                                        BasicServices.GetSetAction.Set);
                progResult.readingQualities = reading.LatestReadingQualities;

                progResult.success = ResultChecker.SingleCheckSuccess(reading);

            }
            catch(Exception ex)
            {
                // A string that either parser rejects ends up here, before anything is sent to the
                // meter.
                progResult.readingQualities.Add(new ReadingQuality(new Error(TAG), ex.Message));
                progResult.success = false;
            }

            return progResult;
        }
    }
}
