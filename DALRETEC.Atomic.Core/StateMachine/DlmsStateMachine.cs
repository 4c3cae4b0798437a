/*
 * Runs one meter conversation as a chain of DlmsState objects, starting from
 * State0HeMeterReadings. Each process or processAsync call runs the current state once and then
 * advances to the nextState that state picked. prepareToProcess loads a machine with the request
 * parameters and readings before the states run. prepareToSendToMaster returns the readings to
 * send back to the master.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Contracts;
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Core.HeadEndModels;
using Hes.Models;

namespace DALRETEC.Atomic.Core.StateMachine
{
    /// <summary>
    /// موتور اصلی مکالمه با کنتور
    /// </summary>
    public class DlmsStateMachine : BaseStateMachine
    {
        /// <summary>
        /// Per-command requests that later states inspect, for example for expired or forcibly
        /// closed associations and for build or send failures.
        /// </summary>
        public List<MeterRequest> meterRequests { get; set; }
        public AmeterReadings ameterReadings { get; set; }
        
        public DlmsStateMachine()
        {
            this.ameterReadings = new AmeterReadings();
            this.meterRequests = new List<MeterRequest>();
        }
        public override BaseState createState0()
        {
            return new State0HeMeterReadings(this);
        }

        public override async Task processAsync()
        {
            await this.state.processAsync();
            // Becomes null when the state that just ran set no successor.
            this.state = this.state.nextState;
        }
        public override void process()
        {
            this.state.process();
            this.state = this.state.nextState;
        }
        /// <summary>
        /// Returns a new list holding the same Reading objects. After the first call has set
        /// asyncSentFlag, each later call writes every reading id to the "AsyncEngine" debug log,
        /// which marks readings sent more than once.
        /// </summary>
        public override List<Contracts.Reading> prepareToSendToMaster()
        {
            var readys = new List<Contracts.Reading>();
            foreach (var item in ameterReadings.Readings)
            {
                readys.Add(item);
                if (asyncSentFlag)
                {
                    var ss = $" from before commandId = {item.ReadingId} ";
                    DebugFileLogger debugFileLogger = new DebugFileLogger();
                    debugFileLogger.logFilePath = "AsyncEngine";
                    debugFileLogger.writeEntry(ss);
                }
            }
            asyncSentFlag = true;
            return readys;
        }
        /// <summary>
        /// Fills the machine passed in, cast to DlmsStateMachine, which throws if it is another
        /// machine type. It then stamps every reading with the request type so later states and the
        /// master can see it.
        /// </summary>
        public override void prepareToProcess(BaseStateMachine stateMachine, HeadEndServiceParameter inputParam, AmeterReadings ameterReadings, Contracts.Enums.MdmBasicRequestType mdmBasicRequestType)
        {
            ((DlmsStateMachine)stateMachine).ameterReadings = ameterReadings;
            ((DlmsStateMachine)stateMachine).RequestId = inputParam.RequestId;
            ((DlmsStateMachine)stateMachine).RequestType = inputParam.RequestType;
            ((DlmsStateMachine)stateMachine).mdmBasicRequestType = mdmBasicRequestType;
            ((DlmsStateMachine)stateMachine).RetryAttempt = inputParam.RetryAttempt;
            ((DlmsStateMachine)stateMachine).MaxRetrys = inputParam.MaxRetrys;
            ((DlmsStateMachine)stateMachine).requestDateTime = inputParam.RequestDateTime;
            ((DlmsStateMachine)stateMachine).TimeOutMinutes = inputParam.TimeOutMinutes;

            ((DlmsStateMachine)stateMachine).ameterReadings.Readings.ForEach(rd => rd.mdmBasicRequestType = mdmBasicRequestType);
        }
    }
}
