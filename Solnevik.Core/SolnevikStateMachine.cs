/*
 * Holds one meter's request while its states run one after another. prepareToProcess loads the
 * request. It wraps each incoming reading, stamps the request type on it, and copies the request
 * identity, retry counts and timing onto the machine. processAsync runs the current state once and
 * moves to the state it chose. aMeterReadings is shared by all states, and buildReadings collects
 * the requests that MakeRequestState prepared. prepareToSendToMaster returns the plain readings.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Hes.Models;
using Solnevik.Core.OnDemandStates;
using Solnevik.Models;

namespace Solnevik.Core
{
    public class SolnevikStateMachine : BaseStateMachine
    {
        public ASolnevikMeterReadings aMeterReadings { get; set; }
        public List<SolnevikUriReading> buildReadings { get; set; }
        public SolnevikStateMachine()
        {
            aMeterReadings = new ASolnevikMeterReadings();
            buildReadings = new List<SolnevikUriReading>();
        }

        public override Hes.Models.BaseState createState0()
        {
            SolnevikState0 state0 = new SolnevikState0();
            state0.intializeS0(this);
            return state0;
        }
        public override async Task processAsync()
        {
            await state.processAsync();
            // The successor already carries the machine and the meter, copied by
            // initializeNextState.
            this.state = state.nextState;
        }

        public override List<Contracts.Reading> prepareToSendToMaster()
        {
            List<Contracts.Reading> readings = new List<Contracts.Reading>();
            foreach (var uriReading in aMeterReadings.Readings)
            {
                readings.Add(uriReading.reading);
                // asyncSentFlag is false on the first call, so only repeat calls write a log entry
                // for each reading id.
                if (asyncSentFlag)
                {
                    string stateTag = $" from before commandId = {uriReading.reading.ReadingId} ";
                    var logger = new DALRETEC.Atomic.Common.Logger.DebugFileLogger();
                    logger.logFilePath = "AsyncEngine";
                    logger.writeEntry(stateTag);
                }
            }
            asyncSentFlag = true;
            return readings;
        }

        public override void prepareToProcess(BaseStateMachine stateMachine, Contracts.HeadEndServiceParameter inputParam, Contracts.AmeterReadings ameterReadings, Contracts.Enums.MdmBasicRequestType mdmBasicRequestType)
        {
            List<SolnevikUriReading> readings = new List<SolnevikUriReading>();
            foreach (var reading in ameterReadings.Readings)
            {
                // The request type is written onto the incoming reading objects themselves.
                reading.mdmBasicRequestType = mdmBasicRequestType;
                readings.Add(new SolnevikUriReading() { reading = reading });
            }

            // The values are stored on the stateMachine argument, which must be a
            // SolnevikStateMachine, not on this instance.
            var aMeterReadings = new ASolnevikMeterReadings()
            {
                Readings = readings,
                Meter = ameterReadings.Meter,
                IdMeterReadings = ameterReadings.IdMeterReadings,
                ServerInTheMiddleInfos = ameterReadings.ServerInTheMiddleInfos,
                dontRelease = ameterReadings.dontRelease
            };

            ((SolnevikStateMachine)stateMachine).aMeterReadings = aMeterReadings;

            ((SolnevikStateMachine)stateMachine).RequestId = inputParam.RequestId;
            ((SolnevikStateMachine)stateMachine).RequestType = inputParam.RequestType;
            ((SolnevikStateMachine)stateMachine).mdmBasicRequestType = mdmBasicRequestType;
            ((SolnevikStateMachine)stateMachine).RetryAttempt = inputParam.RetryAttempt;
            ((SolnevikStateMachine)stateMachine).MaxRetrys = inputParam.MaxRetrys;
            ((SolnevikStateMachine)stateMachine).requestDateTime = inputParam.RequestDateTime;
            ((SolnevikStateMachine)stateMachine).TimeOutMinutes = inputParam.TimeOutMinutes;
        }
    }
}
