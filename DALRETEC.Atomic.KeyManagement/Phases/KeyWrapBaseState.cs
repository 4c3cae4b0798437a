/*
 * Base for the key transfer state chain. Each state runs process, then creates its successor and
 * starts it, and a driver loop follows nextState until a state yields null. The meter keys and the
 * logger pass from state to state through initializeNextState. The first state also receives a
 * JSON input string through initializeWhenJumpCurrentState. success starts as true, subclasses set
 * it to false on failure, and their createNextState methods read it to end the chain.
 */
using Contracts;
using DALRETEC.Atomic.KeyManagement.Model;
using DALRETEC.Atomic.KeyManagement.KeyTransferResultLogger;
using System;
using System.Threading.Tasks;
using System.Collections.Concurrent;

namespace DALRETEC.Atomic.KeyManagement.Phases
{
    public abstract class KeyWrapBaseState
    {

        public KeyWrapBaseState nextState = null;


        /// <summary>
        /// do one step and be ready for next one 
        /// </summary>
        public virtual async Task doAndNext()
        {
            
                    // The order matters. createNextState reads the success flag that process has
                    // just set, and initializeNextState needs nextState to be assigned already.
                    await process();
                    nextState = createNextState();
                    initializeNextState();
                    //result instance value in nextState
               

        }

        #region instances
        private bool _success = true;
        public  IKeyTransferLogger KeyTransferLogger { get; set; }
        public AMeterKeys aMeterKeys { get; set; }

        #region property
        public bool success
        {
            get { return _success; }
            set { _success = value; }
        }
        #endregion
        #endregion

        #region virtual methods
        public virtual void initializeNextState()
        {
            if (nextState != null)
            {
                // Successors get an empty JSON string, so only the state a run starts from
                // receives any JSON input.
                nextState.initializeWhenJumpCurrentState(aMeterKeys, KeyTransferLogger, "");
            }
        }

        public virtual void initializeWhenJumpCurrentState(AMeterKeys aMeterKeys, IKeyTransferLogger KeyTransferLogger, string jsonIputData)
        {
            this.KeyTransferLogger = KeyTransferLogger;
            this.aMeterKeys = aMeterKeys;
            jsonStringToInputData(jsonIputData);
        }

        /// <summary>
        /// The default ignores the input. A subclass override can use it to preload data it would
        /// otherwise get from the state before it.
        /// </summary>
        public virtual void jsonStringToInputData(string jsonIputData) { }

        #endregion


        #region  abstract methods
        public abstract Task process();

        public abstract KeyWrapBaseState createNextState();
        #endregion
    }
}
