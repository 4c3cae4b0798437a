/*
 * Hands a failed request back to the master service so it can be tried again, unless the retry
 * limit is reached. The retry counter on the shared state machine is raised first. At the limit,
 * the reason is turned into a retries-exceeded error and the flow goes to error reporting.
 * Otherwise the reason is recorded on every reading and a service parameter is built from the
 * state machine. The request is then registered again under its request type, and the state ends,
 * leaving the lock first if one is held.
 */
using Contracts;
using static Contracts.ServiceEnums;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core.CosemApdus;
using System;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Core.StateMachine.HeMeterReadingsStateComponents;
using Hes.Models;
using DALRETEC.Atomic.Common.LockingClasses;
using Hes.Models.LockingStates;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace DALRETEC.Atomic.Core.StateMachine.ChildrenHeMeterReadingState
{
    class RegisterAgainToMaster : DlmsStateFoundMeter
    {
        public override string STATE_TAG
        {
            get { return "RegisterAgainToMaster"; }
        }

        /// <summary>
        /// Must be set before the state runs; its Comment is read at once in stateProcessAsync.
        /// </summary>
        public ReadingQuality reasonOfReturningToMaster { get; set;} 

        public RegisterAgainToMaster(DlmsStateMachine hemeterReadings,DlmsCosemMeter meterParent = null)
            :base(hemeterReadings,meterParent)
        {
            ExceptionInState = new LogToFileDlmsState(this);
        }
        protected override async Task stateProcessAsync()
        {
            // The original error text is kept so that it can be embedded in the retries-exceeded
            // message.
            var oldComment = reasonOfReturningToMaster.Comment.errorString;
            hemeterReadings.RetryAttempt ++;

            // For example, with MaxRetrys 3 and RetryAttempt 2 on entry, the counter becomes 3 and
            // 3 >= 3 ends the request with an error instead of registering again.
            if (hemeterReadings.RetryAttempt  >= hemeterReadings.MaxRetrys)
            {
                reasonOfReturningToMaster.Comment = Errors.meterRetrysExceeds((uint)hemeterReadings.MaxRetrys, oldComment);
                readingsError(hemeterReadings.ameterReadings.Readings, reasonOfReturningToMaster);
                nextState = new AllErrorServiceReportState(hemeterReadings);
                return;
            }
            // The next state is set before the remote call, so it is already chosen if the
            // registration throws.
            nextState = createUnLockedOrOrdinaryState(new EndState(hemeterReadings));
            reasonOfReturningToMaster.ReporterMessage = "returned to Master";
            readingsError(hemeterReadings.ameterReadings.Readings, reasonOfReturningToMaster);

            HeadEndServiceParameter hes = new HeadEndServiceParameter();
            hes.MetersReadings = new List<AmeterReadings>() { hemeterReadings.ameterReadings };
            // The raised retry count travels with the request, so the next attempt continues
            // counting from this value.
            hes.RetryAttempt = hemeterReadings.RetryAttempt;
            hes.MaxRetrys = hemeterReadings.MaxRetrys;
            hes.RequestId = hemeterReadings.RequestId;
            hes.RequestType = hemeterReadings.RequestType;
            hes.ResponseType = Contracts.ServiceEnums.ResponseTypeEnum.ReturningForFurtherTry;
            hes.RequestDateTime = hemeterReadings.requestDateTime;
            hes.TimeOutMinutes = hemeterReadings.TimeOutMinutes;
            Common.ServiceClients.MasterServices service = new Common.ServiceClients.MasterServices();
            service.Open();
           
                // The request is registered again with the observer that matches its basic type.
                // An unknown type throws before Close is reached.
                switch (hemeterReadings.mdmBasicRequestType)
                {
                    case Contracts.Enums.MdmBasicRequestType.Get:
                   await service.MasterService.RegisterGetServiceObserverAsync("<head-end-password>", hes);
                    break;
                    case Contracts.Enums.MdmBasicRequestType.Set:
                await service.MasterService.RegisterSetServiceObserverAsync("<head-end-password>", hes);
                    break;
                    case Contracts.Enums.MdmBasicRequestType.Action:
                await service.MasterService.RegisterActionServiceObserverAsync("<head-end-password>", hes);
                    break;
                default:
                throw new Exception("Type Of the Request is unknown");
                }
            // << register again 

            service.Close();

        }

        /// <summary>
        /// When a locking class was stored on the state machine, the end state is wrapped in
        /// ExitLockedState so the lock is left before the flow ends.
        /// </summary>
        private BaseState createUnLockedOrOrdinaryState(DlmsStateFoundMeter heState)
        {
            if (heState.hemeterReadings.lockingClass != null)
            {
               
                BaseState s = new ExitLockedState(heState, heState.meterParent, heState.hemeterReadings.lockingClass);
                return s;
            }
            return heState;



        }

    }
}
