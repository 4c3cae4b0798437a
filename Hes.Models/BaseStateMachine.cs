/*
 * Defines the abstract bases for request handling against meters: a state machine that holds the
 * current state and request data, a meter that holds connection, protocol and locking data and
 * loads its stored information, and a state that can name its next state. The synchronous process
 * methods on the state machine and on the state block on their async counterparts. BaseMeter
 * mostly supplies overridable members that do nothing or return empty defaults.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using DALRETEC.Atomic.Common.LockingClasses;
using static Contracts.ServiceEnums;
using Contracts;
using static Contracts.Enums;
using DALRETEC.Atomic.Common.Specifications.Base.Meter;
using DALRETEC.Atomic.Ciphering;

namespace Hes.Models
{
    /// <summary>
    /// Request context for one run: the current state, request kind, id, time, timeout and retry
    /// counters, plus a per-instance debug text buffer.
    /// </summary>
    public abstract class BaseStateMachine
    {
        public abstract BaseState createState0();
        public abstract Task processAsync();
        public virtual void process()
        {
            // Blocks the calling thread until processAsync completes; a failure inside it reaches
            // the caller wrapped in an AggregateException rather than as the original exception.
            processAsync().Wait();
        }
        public abstract List<Reading> prepareToSendToMaster();
        public abstract void prepareToProcess(BaseStateMachine stateMachine,
                                              HeadEndServiceParameter inputParam,
                                              AmeterReadings ameterReadings,
                                              Contracts.Enums.MdmBasicRequestType mdmBasicRequestType);
        public BaseState state { get; set; }
        public MdmBasicRequestType mdmBasicRequestType { get; set; }

        public RequestTypeEnum RequestType { get; set; }

        public Guid RequestId { get; set; }

        public DateTime requestDateTime { get; set; }

        public int TimeOutMinutes { get; set; }

        /// <summary>
        /// Plain public field, not a property, starting false for each new machine.
        /// </summary>
        public bool asyncSentFlag = false;

        public StringBuilder debugSb { get; set; }

        public byte RetryAttempt { get; set; }
        public int MaxRetrys { get; set; }

        public BaseStateMachine()
        {
            // Created here so subclasses and states can append debug text without a null check.
            debugSb = new StringBuilder();
        }
        public ILockingClass lockingClass { get; set; }
        public override string ToString()
        {
            // Uses the current state's text, so calling it before state is assigned throws
            // NullReferenceException.
            return this.state.ToString();
        }
    }
    

    public abstract class BaseMeter : IDisposable
    {
        /// <summary>
        /// Starts true for every new meter; ConnectedMeters and ConnectedMetersList set it to false
        /// when they dispose the meter on removal.
        /// </summary>
        private bool _isMeterAlive = true;
        public BaseMeter()
        {
        }

        public virtual bool isMeterAlive
        {
            get
            {
                return _isMeterAlive;
            }
            set
            {
                _isMeterAlive = value;
            }
        }

        public virtual ApplicationProtocol applicationProtocol { get; set; }
        public virtual COSEMLogicalDeviceName LogicalDeviceName { get; set; }
        public virtual MeterInformationManager meterInfo { get; set; }
        public virtual async Task getMeterInsformationAsync()
        {
            try
            {
                // Looks the record up by LogicalDeviceName.DeviceName, then passes the result and
                // its meterInformation to SetMeterKeys; a null LogicalDeviceName fails here and is
                // rethrown like any other error.
                meterInfo = await MeterInformationManager.getMeterInsformationAsync(LogicalDeviceName.DeviceName);
                //If head end service returns keys as hex strings then we need to convert the keys then set
                //necessary keys to connectionManager
                MeterInformationManager.SetMeterKeys(meterInfo, meterInfo.meterInformation);
            }
            catch (Exception exc)
            {
                // Any failure, including one from SetMeterKeys, becomes a plain Exception that
                // carries only the original message text, not its type or stack trace.
                throw new Exception("Master Getting Information Problem " + exc.Message); ;
            }
        }

        public virtual void getMeterInsformation()
        {
            try
            {
                meterInfo = MeterInformationManager.getMeterInsformation(LogicalDeviceName.DeviceName);
                //If head end service returns keys as hex strings then we need to convert the keys then set
                //necessary keys to connectionManager
                MeterInformationManager.SetMeterKeys(meterInfo, meterInfo.meterInformation);
            }
            catch (Exception exc)
            {
                throw new Exception("Master Getting Information Problem " + exc.Message); ;
            }
        }

        public virtual int readTimeOut { get; set; }

        public virtual void Dispose()
        {
            
        }
        public virtual Tuple<bool,ILockingClass> checkWhetherMeterNeedToBeLocked()
        {
            // Default answer is (false, null), meaning no lock is requested; only an override can
            // ask for one.
            Tuple<bool, ILockingClass> locking = new Tuple<bool, ILockingClass>(false, null);
            return locking;
        }

        public virtual ILockingClass lockingClass { get; set; }

        public virtual Hes.Models.TransportLayers.IConnectionManager ConManager { get; set; }
        public virtual void onDisconnect()
        {
            
        }
        public virtual void onTimeOut()
        {          
        }
        public virtual Task<COSEMLogicalDeviceName> GetMrid()
        {
            // Returns a null Task reference, not a task with a null result, so a caller of the
            // base version must test for null before awaiting.
            return null;
        }
        public virtual bool isItaRegisterableMeter { get; set; }
    }
    public abstract class BaseState
    {
        public abstract string STATE_TAG
        {
            get;
        }
        public abstract Task processAsync();
        public virtual void process()
        {
            // Same blocking pattern as BaseStateMachine.process: the thread waits and errors
            // arrive wrapped in an AggregateException.
            processAsync().Wait();
        }
        public virtual BaseState nextState { get; set; }        
        /// <summary>
        /// The base version returns null for any name given.
        /// </summary>
        public virtual BaseState createNextState(String nextState)
        {
            return null;
        }

        public DALRETEC.Atomic.Common.Logger.IExceptionlogger ExceptionInState { get; set; }
        public bool asyncFlag { get; set; }
        public List<ReadingQuality> readyErrors { get; set; }
    }
}
