/*
 * Drives meter requests through protocol state machines. getSetActionRequests builds one machine
 * per meter reading, picks its type from the meter's active connection protocol, and sets its
 * first state. It then hands the batch to a pushing mechanism, which runs each machine until its
 * state is null. Sequential or parallel handling depends on every meter's protocol and a
 * configuration flag. ParallelPushHexRequests is a separate path for raw hex exchanges. It runs
 * each MeterHexInput on its own task until it reaches EndStateHex, then collects one output per
 * input.
 */
using Contracts;
using static Contracts.ServiceEnums;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.Phases.PushingMechanisms;
using DALRETEC.Atomic.Core.StateMachine;
using DALRETEC.Atomic.Core.StateMachine.ChildrenHeStateHexSend;
using DALRETEC.Atomic.Core.UnknownStateMachine;
using Solrifen.Core;
using Hes.Models;
using Solnevik.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.Phases
{
    public class MetersRequestsProcess
    {


        IPushingMechanism PushingMechanism;
        
      /// <summary>
      /// Parallel always gives ParallelPushing. Sequential gives SequentialPushing only when
      /// ConfigurableConsts.SequentialPushingEnabled is true, otherwise parallel. Any other value
      /// also falls back to parallel.
      /// </summary>
      public IPushingMechanism createPushingMechanism(SequentialOrParallel SequentialOrParallel)
        {
            switch (SequentialOrParallel)
            {
                case SequentialOrParallel.Parallel:
                    return new ParallelPushing();
              

                case SequentialOrParallel.Sequential:
                    if (ConfigurableConsts.SequentialPushingEnabled)
                        return new SequentialPushing();
                    else
                    return new ParallelPushing();


            }
            return new ParallelPushing();
        }

        private delegate APDU SendDelegate(List<XDLMS_APDU> requestBlocks);
        private static readonly object SyncRoot = new Object();
        private static readonly object SyncRoot2 = new Object();

        /// <summary>
        /// Maps a meter's application protocol to the state machine that speaks it. The DLMS
        /// transports, DLMS meter kinds and RF meters (DLMS through the RF server) share one machine. An unlisted protocol gets an UnknownStateMachine instead
        /// of throwing.
        /// </summary>
        public BaseStateMachine createStateMachine(ApplicationProtocol applicationProtocol)
        {
            switch (applicationProtocol)
            {
                case ApplicationProtocol.Dlms:
                case ApplicationProtocol.DlmsOverTcpUdpIp:
                case ApplicationProtocol.DlmsOverLoraServerIp:
                case ApplicationProtocol.DLMS_3098:
                case ApplicationProtocol.DLMS_3099:
                case ApplicationProtocol.DLMS_4055:
                case ApplicationProtocol.RF:
                    return new DlmsStateMachine();

                case ApplicationProtocol.Solrifen:
                    return new SolrifenStateMachine();
                case ApplicationProtocol.Solnevik:
                    return new SolnevikStateMachine();

                default:
                    return new UnknownStateMachine.UnknownStateMachine(applicationProtocol);

            }

        }

        /// <summary>
        /// Builds one state machine per meter reading, then drives all of them to completion. The
        /// batch is sequential only if every meter uses DlmsOverTcpUdpIp or Solrifen. A single meter on
        /// any other protocol makes the whole batch parallel.
        /// </summary>
        public async Task getSetActionRequests(HeadEndServiceParameter inputParam, Enums.MdmBasicRequestType mdmBasicRequestType)
        {


            // Writes the first reading's ReadingId for each meter reading. Every meter reading
            // must have at least one reading, because an empty Readings list throws here before
            // any machine is built.
            var dfl = new DebugFileLogger();
            dfl.logFilePath = "getSetActionRequests";
           
            foreach (var item in inputParam.MetersReadings)
            {
                var sb = new System.Text.StringBuilder(string.Format("{0}",
                    item.Readings[0].ReadingId.ToString()));


                dfl.writeEntry(sb.ToString());
            }

            // Starts true and is ANDed once per meter. With no meter readings it stays true, and
            // an empty list is pushed sequentially, which does nothing.
            bool sequential = true;
          

            List<BaseStateMachine> baseStateMachines = new List<BaseStateMachine>();
            foreach (var ameterReading in inputParam.MetersReadings)
            {
                // Any problem with the meter or its active connection interface surfaces here and
                // stops the whole batch before anything is pushed.
                var ApplicationProtocol = ameterReading.Meter.getActiveConnectionInteface().ApplicationProtocol;
                sequential &= ApplicationProtocol == ApplicationProtocol.DlmsOverTcpUdpIp || ApplicationProtocol == ApplicationProtocol.Solrifen;
                BaseStateMachine stateMachine = createStateMachine(ApplicationProtocol);
                
                // prepareToProcess runs before the first state is created, so createState0 sees
                // the request data. The machine is passed to itself as its first argument.
                stateMachine.prepareToProcess(stateMachine, inputParam, ameterReading, mdmBasicRequestType);
                

                // The pushers loop while state is not null, so a machine whose first state is null
                // is never processed.
                stateMachine.state = stateMachine.createState0();
                
                baseStateMachines.Add(stateMachine);
               
            }

            // Example: one DlmsOverTcpUdpIp meter plus one RF meter makes sequential false, so the
            // batch is parallel.
            SequentialOrParallel sOrP = sequential ? SequentialOrParallel.Sequential : SequentialOrParallel.Parallel;

            // InternalAsync and ExternalAsync requests are awaited through PushAsync. Every other
            // request type blocks on Push.
            bool isAsync = inputParam.RequestType == RequestTypeEnum.InternalAsync || inputParam.RequestType == RequestTypeEnum.ExternalAsync;

            // Even a Sequential choice can become ParallelPushing when the configuration flag is
            // off.
            IPushingMechanism pushingMechanism = createPushingMechanism(sOrP);

            if (isAsync)
            {
                await pushingMechanism.PushAsync(baseStateMachines);
            }
            else
            {
                // Push blocks the calling thread until every machine finishes, so for non-async
                // request types this method completes before returning its task.
                pushingMechanism.Push(baseStateMachines);
            }
        }


        /// <summary>
        /// Builds a MeterHexInput and a preliminary output for each hex entry. Each output is keyed
        /// by its input object and starts with the meter and sendBytesString. One task per input
        /// runs it to the end state and swaps in the finished output. If a task fails, the
        /// exception is logged and that input keeps its preliminary output.
        /// </summary>
        internal static async Task<List<HeadEndHexOutput>> ParallelPushHexRequests(HeadEndHexInput headEndHexInput)
        {

            List<MeterHexInput> allHeMeterHex = new List<MeterHexInput>();
            Dictionary<MeterHexInput,HeadEndHexOutput> headEndHexOutputs = new Dictionary<MeterHexInput, HeadEndHexOutput>();

            foreach (var headEndHex in headEndHexInput.headEndHexes)
            {
                var headEndHexTemp = new MeterHexInput()
                {
                    Meter = headEndHex.meter, sendBytesString = headEndHex.sendBytesString, sendOrReceive = headEndHex.sendOrReceive
                };

                allHeMeterHex.Add(headEndHexTemp);


                var headEndHexOutput = new HeadEndHexOutput()
                {
                    meter = headEndHex.meter,
                    sendBytesString = headEndHex.sendBytesString
                };

                
                headEndHexOutputs.Add(headEndHexTemp, headEndHexOutput);


            }
             List<Task> tasks = new List<Task>();
            foreach (var headEndHex in allHeMeterHex)
            {
                tasks.Add(Task.Run(async () => {
                    try
                    {
                        // initialize must run before the loop, because the loop reads the state it
                        // sets.
                        headEndHex.initialize();

                        
                        // This is an exact type comparison, so the loop stops only on EndStateHex
                        // itself, not on a derived state type.
                        while (headEndHex.state.GetType() != typeof(EndStateHex))
                        {
                            await headEndHex.process();
                        }

                        // setOutput receives the preliminary output for this input, and its result
                        // replaces that dictionary entry.
                        headEndHexOutputs[headEndHex] = headEndHex.setOutput(headEndHexOutputs[headEndHex], headEndHexInput.RequestType);
                    }
                    catch (Exception ex)
                    {
                        SpecialFolderLogger.Instance.logException("ParallelPushRequests", ex, "He", "HeadEndServiceLog.txt");
                    }

                }));
                
            }

                
            // Each task catches its own exceptions, so WhenAll completes once every input has
            // finished or failed.
            await Task.WhenAll(tasks);

            return headEndHexOutputs.Values.ToList();
        }

       
    }
}
