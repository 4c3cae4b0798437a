/*
 * Ends a meter-reading state machine with no work in its process step. In async mode, its
 * constructor first writes one debug-log entry per reading, holding the reading id, the meter name
 * and the machine's debug text, unless that text already names the log.
 */
using Contracts;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using Hes.Models;
using Solnevik.Core;
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.StateMachine
{
    /// <summary>
    /// Final state. nextState is null, which ends the machine.
    /// </summary>
    public class EndState : DlmsStateFoundMeter
    {
        public override string STATE_TAG => nameof(EndState);

        protected async override Task stateProcessAsync(){}

        public EndState(DlmsStateMachine hemeterReadings, DlmsCosemMeter meterParent=null) : base(hemeterReadings, meterParent)
        {
            if (asyncFlag) 
            {
                //save debugsb to log
                
                
                if (!hemeterReadings.debugSb.ToString().Contains("SendBackExternalAsyncsResults"))
                {
                    DALRETEC.Atomic.Common.Logger.DebugFileLogger logger = new DALRETEC.Atomic.Common.Logger.DebugFileLogger();
                    logger.logFilePath = "SendBackExternalAsyncsResults";
                    // Each entry carries the whole debug text, so a meter with three readings
                    // writes that text three times.
                    foreach(var reading in hemeterReadings.ameterReadings.Readings)
                    {
                        logger.writeEntry(reading.ReadingId.ToString() + " for meter: "+ hemeterReadings.ameterReadings.Meter.Name + " debugsb: " + hemeterReadings.debugSb.ToString());
                    }
                }
            }
            nextState = null;
        }

    }
}
