/*
 * Carries one hex send request into the hex state machine and carries its results back out.
 * initialize builds State0Hex from Meter, mode and send string, and it has to run before process.
 * Each process call runs one state and moves to that state's nextState. setOutput then copies the
 * meter, reading qualities, received and sent strings and success flag from the current state into
 * the caller's output object.
 */
using Contracts;
using static Contracts.HeadEndHex;
using static Contracts.ServiceEnums;
using DALRETEC.Atomic.Core.StateMachine.ChildrenHeStateHexSend;
using Hes.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.StateMachine
{
    //this is input & output of hestateHex and beyond
    public class MeterHexInput
    {
        /// <summary>
        /// Replaced by its own nextState after every process call, so it becomes null after a state
        /// that sets no successor runs.
        /// </summary>
        public BaseState state { get; set; }

        public SendOrReceive sendOrReceive { get; set; }
        public Meter Meter { get; set; }
        public string sendBytesString { get; set; }
        public string receiveBytesString { get; set; }

        public List<ReadingQuality> readingQualities { get; set; }
      

        public MeterHexInput()
        {

        }

        public void initialize()
        {
            state = new State0Hex(Meter,sendOrReceive) { sendBytesString = sendBytesString };
        }
        public async Task process()
        {
            await state.processAsync();
            state = state.nextState;
        }

        internal HeadEndHexOutput setOutput(HeadEndHexOutput headEndHexOutput)
        {
            headEndHexOutput.meter = Meter;
            // Reads from the current state, which must be a non-null HeStateHex for these casts to
            // succeed.
            headEndHexOutput.readingQualities = ((HeStateHex)state).readingQualities;
            headEndHexOutput.receiveBytesString = ((HeStateHex)state).receiveBytesString;
            headEndHexOutput.sendBytesString = ((HeStateHex)state).sendBytesString;
            headEndHexOutput.totalSuccess = ((HeStateHex)state).totalSuccess;
            return headEndHexOutput;
        }
        internal HeadEndHexOutput setOutput(HeadEndHexOutput headEndHexOutput,RequestTypeEnum requestTypeEnum)
        {
            switch (requestTypeEnum)
            {
                // Both sync kinds only fill and return the object through the overload above.
                case RequestTypeEnum.InternalSync:
                case RequestTypeEnum.ExternalSync:
                    return setOutput(headEndHexOutput);
                // ExternalAsync output is also queued in the shared ready list under its lock so
                // another thread can collect it.
                case RequestTypeEnum.ExternalAsync:
                    HeadEndHexOutput hho = setOutput(headEndHexOutput);
                    lock (ClientsRequestManager.Instance.lockHeAsyncHexes)
                    {
                        ClientsRequestManager.Instance.readyHeAsyncHexes.Add(hho);
                    }
                    return hho;
                // InternalAsync requests are not supported and throw.
                case RequestTypeEnum.InternalAsync:
                default:
                    throw new NotImplementedException();
            }
        }

    }
}
