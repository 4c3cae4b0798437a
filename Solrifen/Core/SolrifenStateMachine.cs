using System.Collections.Generic;
using System.Threading.Tasks;
using Contracts;
using Hes.Models;
using Mqtt.Models;

namespace Solrifen.Core
{
    /// <summary>
    /// Holds the readings of one meter's request and advances one state per processAsync call:
    /// SendingState, then SendBackResults for async requests; a null state ends the machine.
    /// </summary>
    public class SolrifenStateMachine : BaseStateMachine
    {
        public ASolrifenMeterReadings aMeterReadings { get; set; }
        public SolrifenStateMachine()
        {
            aMeterReadings = new ASolrifenMeterReadings();
        }

        /// <summary>
        /// Async requests, whose caller has already answered the MDM, send their results back;
        /// sync ones return them in place in the caller's readings.
        /// </summary>
        public override BaseState createState0()
        {
            return new SendingState() { solrifenStateMachine = this, asyncFlag = RequestType == ServiceEnums.RequestTypeEnum.InternalAsync || RequestType == ServiceEnums.RequestTypeEnum.ExternalAsync };
        }
        public override async Task processAsync()
        {
            await state.processAsync();
            this.state = state.nextState;
        }

        /// <summary>
        /// Sets asyncSentFlag, which the async send engine uses to drop the machine once sent.
        /// </summary>
        public override List<Reading> prepareToSendToMaster()
        {
            List<Reading> readings = new List<Reading>();
            foreach (var uriReading in aMeterReadings.Readings)
            {
                readings.Add(uriReading.reading);
            }
            asyncSentFlag = true;
            return readings;
        }

        /// <summary>
        /// Fills the machine passed in. The wrappers keep the incoming reading objects, so values
        /// and qualities set later are seen by the caller.
        /// </summary>
        public override void prepareToProcess(BaseStateMachine stateMachine, HeadEndServiceParameter inputParam, AmeterReadings ameterReadings, Enums.MdmBasicRequestType mdmBasicRequestType)
        {
            List<SolrifenUriReading> readings = new List<SolrifenUriReading>();
            foreach (var reading in ameterReadings.Readings)
            {
                reading.mdmBasicRequestType = mdmBasicRequestType;
                readings.Add(new SolrifenUriReading() { reading = reading });
            }

            var aMeterReadings = new ASolrifenMeterReadings()
            {
                Readings = readings,
                Meter = ameterReadings.Meter,
                IdMeterReadings = ameterReadings.IdMeterReadings,
                ServerInTheMiddleInfos = ameterReadings.ServerInTheMiddleInfos,
                dontRelease = ameterReadings.dontRelease
            };

            ((SolrifenStateMachine)stateMachine).aMeterReadings = aMeterReadings;

            ((SolrifenStateMachine)stateMachine).RequestId = inputParam.RequestId;
            ((SolrifenStateMachine)stateMachine).RequestType = inputParam.RequestType;
            ((SolrifenStateMachine)stateMachine).mdmBasicRequestType = mdmBasicRequestType;
            ((SolrifenStateMachine)stateMachine).RetryAttempt = inputParam.RetryAttempt;
            ((SolrifenStateMachine)stateMachine).MaxRetrys = inputParam.MaxRetrys;
            ((SolrifenStateMachine)stateMachine).requestDateTime = inputParam.RequestDateTime;
            ((SolrifenStateMachine)stateMachine).TimeOutMinutes = inputParam.TimeOutMinutes;
        }
    }
}
