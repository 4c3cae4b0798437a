/*
 * Final step of the hex send chain when no meter connection could be found or made: it records a
 * disconnection quality from the reading system and hands the meter, send data and shared quality
 * list to the end state.
 */
using Contracts;
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Core.HeadEndModels;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using Hes.Models;
using System;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.StateMachine.ChildrenHeStateHexSend
{
    public class FindOrMakeMeterFailureStateHex : HeStateHex
    {
        public override string STATE_TAG
        {
            get
            {
                return "FindOrMakeMeterFailureStateHex ";
            }
        }
        /// <summary>
        /// Adds only one disconnection quality and then ends; no send is attempted.
        /// </summary>
        public override async Task processAsync()
        {
            try
            {
                readingQualities.Add(new ReadingQuality(Errors.METER_IS_DISCONNECTED_FROM_BEGINNIG, SystemIdentifierCode.ReadingSystem));
                nextState = createNextState(nameof(EndStateHex));
            }
            catch (Exception ex)
            {
                // If adding the quality throws, a quality carrying this state's tag and the
                // exception message is recorded instead, with the endpoint as source.
                readingQualities.Add(new ReadingQuality(new Error(STATE_TAG), ex.Message, SystemIdentifierCode.EndPoint));
                nextState = createNextState(nameof(EndStateHex));
            }

        }
        public override BaseState createNextState(string nextState)
        {
            // The requested name is ignored, and totalSuccess and receiveBytesString are not
            // copied forward.
            return new EndStateHex() { Meter = Meter, readingQualities = readingQualities, sendBytesString = sendBytesString, sendOrReceive = sendOrReceive };
        }
    }
}
