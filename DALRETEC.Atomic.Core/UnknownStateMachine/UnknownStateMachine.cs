/*
 * A state machine for readings of meters whose application protocol has no handler; it drives the
 * UnknownState chain to report them back as errors. prepareToProcess copies the request into the
 * machine first, because createState0 then reads RequestType to set the async flag on
 * UnknownState0. Each processAsync call runs one state and moves to that state's nextState, and
 * the caller must stop once that is null. prepareToSendToMaster gives SendBackResults the list of
 * readings to publish.
 */
using Contracts;
using Hes.Models;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Core.StateMachine;
using DALRETEC.Atomic.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALRETEC.Atomic.Core.UnknownStateMachine;
using static Contracts.ServiceEnums;

namespace DALRETEC.Atomic.Core.UnknownStateMachine
{
    public class UnknownStateMachine : BaseStateMachine
    {
        public ApplicationProtocol applicationProtocol;
        public AmeterReadings ameterReadings { get; set; }
        public UnknownStateMachine(ApplicationProtocol applicationProtocol)
        {
            this.applicationProtocol = applicationProtocol;
            // This empty AmeterReadings is replaced when prepareToProcess runs.
            this.ameterReadings = new AmeterReadings();
        }
        public override BaseState createState0()
        {
            var state0 = new States.UnknownState0();
            state0.intializeS0(this);
            return state0;
        }
        public async override Task processAsync()
        {
            // state must not be null here; after a state leaves nextState null (as
            // LogToFileUnknownState does), a further call throws NullReferenceException.
            await state.processAsync();
            state = state.nextState;
        }

        public override List<Reading> prepareToSendToMaster()
        {
            var readingsToSend = new List<Reading>();

            // The readings are copied into a new list, but the Reading objects are shared with
            // ameterReadings.
            foreach (var reading in ameterReadings.Readings)
            {
                readingsToSend.Add(reading);

                // Reading ids are logged only when an earlier call has already set the flag, so a
                // repeated send shows up in the AsyncEngine debug file.
                if (this.asyncSentFlag)
                {
                    var debugString = string.Format(" from before commandId = {0} ", reading.ReadingId);
                    var debugFileLogger = new Common.Logger.DebugFileLogger();
                    debugFileLogger.logFilePath = "AsyncEngine";
                    debugFileLogger.writeEntry(debugString);
                }
            }
            // The flag is set after the first call and is never cleared here.
            this.asyncSentFlag = true;
            return readingsToSend;
        }

        /// <summary>
        /// The values are written into the stateMachine argument, not into this instance; that
        /// argument must be an UnknownStateMachine, or the casts throw InvalidCastException.
        /// </summary>
        public override void prepareToProcess(BaseStateMachine stateMachine, HeadEndServiceParameter inputParam, AmeterReadings ameterReadings, Contracts.Enums.MdmBasicRequestType mdmBasicRequestType)
        {
            var readings = new List<Reading>();
            foreach (var readingItem in ameterReadings.Readings)
            {
                // The request type is written onto the caller's Reading objects themselves, so the
                // change is also seen through the input AmeterReadings.
                readingItem.mdmBasicRequestType = mdmBasicRequestType;
                readings.Add(readingItem);
            }

            // A new wrapper with a new list but the same Meter, readings and server info. Only the
            // properties listed are carried over, and any other property of the input keeps its
            // default. The request parameters copied below let UnknownState0 read RequestType when
            // createState0 is called afterwards.
            var newConnetORCmdReadings = new AmeterReadings()
            {
                Readings = readings,
                Meter = ameterReadings.Meter,
                IdMeterReadings = ameterReadings.IdMeterReadings,
                ServerInTheMiddleInfos = ameterReadings.ServerInTheMiddleInfos,
                dontRelease = ameterReadings.dontRelease,
            };


            ((UnknownStateMachine)stateMachine).ameterReadings = newConnetORCmdReadings;
            ((UnknownStateMachine)stateMachine).RequestId = inputParam.RequestId;
            ((UnknownStateMachine)stateMachine).RequestType = inputParam.RequestType;
            ((UnknownStateMachine)stateMachine).mdmBasicRequestType = mdmBasicRequestType;
            ((UnknownStateMachine)stateMachine).RetryAttempt = inputParam.RetryAttempt;
            ((UnknownStateMachine)stateMachine).MaxRetrys = inputParam.MaxRetrys;
            ((UnknownStateMachine)stateMachine).requestDateTime = inputParam.RequestDateTime;
            ((UnknownStateMachine)stateMachine).TimeOutMinutes = inputParam.TimeOutMinutes;

        }
    }
}
