/*
 * The first state of the unknown-protocol machine. It does no work and always moves to
 * UnknownAllErrorsState with an UNKNOWN_PROTOCOL error that names the meter's application
 * protocol. intializeS0 attaches the machine and sets asyncFlag from the request type.
 */
using Contracts;
using Hes.Models;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core.UnknownStateMachine;
using System;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.UnknownStateMachine.States
{
    public class UnknownState0 : UnknownState
    {
        public async override Task doTheProcess()
        {

        }
        public override String STATE_TAG
        {
            get { return "Unknown State0"; }
        }

        public override BaseState createNextState(String nextStateStr)
        {
            // The protocol is put into the message with ToString; for an enum that gives the
            // member name, so the error says which protocol was met.
            nextState = new UnknownAllErrorsState(new ReadingQuality(Errors.UNKNOWN_PROTOCOL, "Meter Protocol: "+ UnknownStateMachine.applicationProtocol.ToString(), SystemIdentifierCode.MasterToGSD));
            // nextState is set here and again by processAsync from the return value; both hold the
            // same object.
            return nextState;
        }


        /// <summary>
        /// Must run before processing, because createNextState dereferences UnknownStateMachine.
        /// Only InternalAsync and ExternalAsync requests are sent back asynchronously.
        /// </summary>
        public void intializeS0(UnknownStateMachine  unknownStateMachine )
        {
            // The machine set here is the one every later state gets through initializeNextState.
            this.UnknownStateMachine =unknownStateMachine ;
            this.asyncFlag = unknownStateMachine.RequestType == ServiceEnums.RequestTypeEnum.InternalAsync || unknownStateMachine.RequestType == ServiceEnums.RequestTypeEnum.ExternalAsync;
        }
    }
}
