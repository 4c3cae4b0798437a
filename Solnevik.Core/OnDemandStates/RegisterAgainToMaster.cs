/*
 * Hands a request that could not be served back to the master service for another attempt, or
 * gives up once the retry limit is reached. The retry counter lives on the state machine and is
 * raised once per visit. On a retry, every reading is marked with the reason. A parameter with the
 * same request identity, the new attempt count and a ReturningForFurtherTry response type is then
 * registered through the master call that matches the request type. nextState is chosen inside
 * doTheProcess, and createNextState just returns it.
 */
using Contracts;
using DALRETEC.Atomic.Common.ServiceClients;
using Hes.Models;
using Solnevik.Models;
using System;
using System.Linq;
using System.Threading.Tasks;
namespace Solnevik.Core.OnDemandStates
{
    class RegisterAgainToMaster: SolnevikState
    {
        /// <summary>
        /// Must be set before processing; the constructor leaves it null and doTheProcess reads it
        /// first.
        /// </summary>
        public ReadingQuality reasonOfReturningToMaster { get; set; }
        public override string STATE_TAG => "RegisterAgainToMaster";
        public RegisterAgainToMaster()
        {
            ExceptionInState = new Logger.LogToFileSolnevikState(this);
        }
        public override async Task doTheProcess()
        {
            string returnToMasterReason = reasonOfReturningToMaster.Comment.errorString;
            // Example: RetryAttempt 2 with MaxRetrys 3 becomes 3 and gives up; RetryAttempt 0
            // becomes 1 and registers again.
            solnevikStateMachine.RetryAttempt++;
            if(solnevikStateMachine.RetryAttempt>=solnevikStateMachine.MaxRetrys)
            {
                // The original reason text is kept inside the retries-exceeded error, which
                // AllErrorsState then records on every reading.
                reasonOfReturningToMaster.Comment = Errors.meterRetrysExceeds((uint)solnevikStateMachine.MaxRetrys, returnToMasterReason);
                nextState = new AllErrorsState(reasonOfReturningToMaster);
                return;
            }
            // Chosen before the remote call; EndState is wrapped to release the meter lock when
            // the machine holds one.
            nextState = createUnLockedOrOrdinaryState(new EndState());
            reasonOfReturningToMaster.ReporterMessage = "returned to Master";

            readingsError(solnevikStateMachine.aMeterReadings.Readings.Select(rd => rd.reading).ToList(), reasonOfReturningToMaster);
                                        
            HeadEndServiceParameter inputParam = new HeadEndServiceParameter()
            {
                MetersReadings = new System.Collections.Generic.List<AmeterReadings>(),
                RetryAttempt = solnevikStateMachine.RetryAttempt,
                MaxRetrys = solnevikStateMachine.MaxRetrys,
                RequestId = solnevikStateMachine.RequestId,
                RequestType = solnevikStateMachine.RequestType,
                ResponseType = ServiceEnums.ResponseTypeEnum.ReturningForFurtherTry,
                RequestDateTime = solnevikStateMachine.requestDateTime,
                TimeOutMinutes = solnevikStateMachine.TimeOutMinutes
            };

            // Exactly one meter entry is sent, and it carries the plain readings rather than the
            // SolnevikUriReading wrappers.
            inputParam.MetersReadings.Add(new AmeterReadings()
            {
                Readings = solnevikStateMachine.aMeterReadings.Readings.Select(rd => rd.reading).ToList(),
                Meter = solnevikStateMachine.aMeterReadings.Meter,
                IdMeterReadings = solnevikStateMachine.aMeterReadings.IdMeterReadings,
                ServerInTheMiddleInfos = solnevikStateMachine.aMeterReadings.ServerInTheMiddleInfos,
                dontRelease = solnevikStateMachine.aMeterReadings.dontRelease
            });
            
            MasterServices service = new MasterServices();
            service.Open();
            switch (solnevikStateMachine.mdmBasicRequestType)
            {
                case Contracts.Enums.MdmBasicRequestType.Get:
                    await service.MasterService.RegisterGetServiceObserverAsync("YOUR_MASTER_SERVICE_KEY", inputParam);
                    break;
                case Contracts.Enums.MdmBasicRequestType.Set:
                    await service.MasterService.RegisterSetServiceObserverAsync("YOUR_MASTER_SERVICE_KEY", inputParam);
                    break;
                case Contracts.Enums.MdmBasicRequestType.Action:
                    await service.MasterService.RegisterActionServiceObserverAsync("YOUR_MASTER_SERVICE_KEY", inputParam);
                    break;
                default:
                    // An unknown request type ends the step with an exception, which processAsync
                    // logs.
                    throw new Exception("Type Of the Request is unknown");
            }
            service.Close();
        }
        public override BaseState createNextState(string nextState)
        {
            return this.nextState;
        }
    }
}
