/*
 * Turns each requested reading into the data identification bytes sent to the meter. Readings
 * whose logical name does not give exactly four bytes get an error and are skipped. The rest are
 * queued in the machine's buildReadings. If at least one reading was queued the run goes to
 * SendingState; otherwise every reading fails with a requests-not-valid error.
 */
using Contracts;
using Hes.Models;
using Solnevik.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using DALRETEC.Atomic.Common;
namespace Solnevik.Core.OnDemandStates
{
    public class MakeRequestState:SolnevikState
    {
        public override async Task doTheProcess()
        {
            foreach (SolnevikUriReading uriReading in solnevikStateMachine.aMeterReadings.Readings)
            {
                biasRequestForSolnevik(uriReading);
            }
        }
       public virtual void biasRequestForSolnevik(SolnevikUriReading uriReading)
        {
            List<byte> logicalNameBytes = Utility.FillBytesByHexString(uriReading.reading.capture_Definition.logical_name);
            if (logicalNameBytes.Count != SolnevikMeter.DATA_IDENTIFICATION_LENGTH)
            {
                readingError(uriReading.reading, new ReadingQuality(Errors.SOLNEVIK_DATA_IDENTIFICATION_LENGTH, SystemIdentifierCode.OperationIdentifierIn));
                return;
            }
            // Bytes are appended in reverse order, each raised by 0x33 with byte wrap-around. For
            // example, logical name bytes 01 02 03 04 become 37 36 35 34.
            for (int i=logicalNameBytes.Count-1;i>=0;i--)
            {
                logicalNameBytes[i] = (byte)(logicalNameBytes[i] + 0x33);
                uriReading.DataIdentificationBytes.Add(logicalNameBytes[i]);
            }
            solnevikStateMachine.buildReadings.Add(uriReading);
        }
        
        public override BaseState createNextState(string nextState)
        {
            if (solnevikStateMachine.buildReadings.Count > 0)
            {
                return new SendingState();
            }
            else
            {
                return new AllErrorsState(new ReadingQuality(Errors.SOLNEVIK_METER_REQUESTS_NOT_VALID, SystemIdentifierCode.OperationIdentifierIn));
            }
        }
        public override string STATE_TAG => "MakeRequestState";
    }
}
