/*
 * Entry state of the hex send chain: the constructor stores the meter and mode,
 * MeterHexInput.initialize then sets sendBytesString, and processing only passes these on to the
 * meter lookup state.
 */
using Contracts;
using static Contracts.HeadEndHex;
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Core.HeadEndModels;
using Hes.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.StateMachine.ChildrenHeStateHexSend
{
    public class State0Hex : HeStateHex
    {

        public override string STATE_TAG
        {
            get
            {
                return "State0Hex";
            }
        }
        /// <summary>
        /// Starts a fresh quality list that every later state shares.
        /// </summary>
        public State0Hex(Meter meter, SendOrReceive SendOrReceive) : base()
        {
            this.Meter = meter;
            sendOrReceive = SendOrReceive;
            readingQualities = new List<ReadingQuality>();
        }

       
        public override async Task processAsync()
        {
            // No work happens here, and createNextState ignores the name it is given.
            nextState = createNextState(nameof(FindOrMakeMeterStateHex) );
        }

      
        public override BaseState createNextState(string nextState)
        {
            // The list created in the constructor goes forward as the same object, so later states
            // add to it.
            return new FindOrMakeMeterStateHex() { Meter = Meter, sendBytesString=sendBytesString, readingQualities = readingQualities, sendOrReceive = sendOrReceive };
        }
       
    }
}
