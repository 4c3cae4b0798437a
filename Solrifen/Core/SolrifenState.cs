/*
 * Base of the Solrifen states. Each state does its work in doTheProcess, and processAsync wraps
 * that call, picks the successor and passes it the shared machine, the async flag and the error
 * list. Reading errors go through ErrorService into readyErrors, a single list carried down the
 * chain until SendBackResults hands it to the request manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Contracts;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.Logger;
using Hes.Models;

namespace Solrifen.Core
{
    public abstract class SolrifenState : BaseState
    {
        public abstract Task doTheProcess();

        public SolrifenStateMachine solrifenStateMachine { get; set; }

        /// <summary>
        /// The first state of a chain keeps this list; every later state's own list is replaced by
        /// its predecessor's.
        /// </summary>
        public SolrifenState()
        {
            this.readyErrors = new List<ReadingQuality>();
        }

        /// <summary>
        /// An exception is written to a file named after the state and put on every reading;
        /// an async request still sends its results back, unless sending them is what failed.
        /// </summary>
        public override async Task processAsync()
        {
            try
            {
                await doTheProcess();
                // This is reached only when doTheProcess completed. SendingState then goes on to
                // SendBackResults for an async request and ends a sync one.
                this.nextState = createNextState("");
            }
            catch (Exception e)
            {
                // debugSb lists the states passed so far, appended by initializeNextState.
                string exceptionMessage = "Exception in state " + STATE_TAG + " **all states: " + solrifenStateMachine.debugSb.ToString()
                                          + " #for meter: " + solrifenStateMachine.aMeterReadings.Meter.Name + " *Exception message: " + e.Message
                                          + " *StackTrace: " + e.StackTrace;
                new DebugFileLogger() { logFilePath = STATE_TAG }.writeEntry("\r\n " + exceptionMessage);
                // Every reading of the meter gets the exception's message, including readings
                // already handled before the failure.
                readingsError(solrifenStateMachine.aMeterReadings.Readings.Select(x => x.reading).ToList(), new ReadingQuality(new Error(e.Message), SystemIdentifierCode.SolrifenVee));
                // When SendBackResults itself failed, a new one would only retry the same
                // hand-off, so the chain ends instead.
                this.nextState = asyncFlag && !(this is SendBackResults) ? new SendBackResults() : null;
            }
            // This runs on both paths, so a successor chosen in the catch also receives the
            // machine and the errors.
            initializeNextState();
        }

        public void readingsError(List<Reading> readings, ReadingQuality readingQuality)
        {
            readyErrors.AddRange(ErrorService.SetMeterReadingsError(readings, readingQuality));
        }
        public void readingError(Reading reading, ReadingQuality readingQuality)
        {
            readyErrors.Add(ErrorService.SetMeterReadingError(reading, readingQuality));
        }

        /// <summary>
        /// Passes the machine, the async flag and the gathered errors on to the successor.
        /// </summary>
        public virtual void initializeNextState()
        {
            // A state appends its own tag only when it has a successor, so after Sending and then
            // SendBackResults, debugSb holds just "SendingState".
            if (this.nextState != null)
            {
                ((SolrifenState)this.nextState).solrifenStateMachine = this.solrifenStateMachine;
                ((SolrifenState)this.nextState).asyncFlag = this.asyncFlag;
                // The reference is shared, not copied, so errors added by any state land in the
                // one list SendBackResults delivers.
                this.nextState.readyErrors = this.readyErrors;
                solrifenStateMachine.debugSb.AppendLine(STATE_TAG);
            }
        }
    }
}
