/*
 * Runs a key transfer for one meter. createS0 picks the first state from aMeterKeys.startingState
 * and gives it the keys, the logger from the constructor and the JSON starting input. keyTransfer
 * then calls each state's doAndNext and moves on to its nextState until none is left. States log
 * their own failures and stop the chain, while exceptions that escape a state are rethrown to the
 * caller.
 */
using Contracts;
using DALRETEC.Atomic.KeyManagement.KeyTransferResultLogger;
using DALRETEC.Atomic.KeyManagement.Phases;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.KeyManagement.Services
{
    public class SecuritySetup
    {

        private IKeyTransferLogger KeyTransferLogger;
        public SecuritySetup(IKeyTransferLogger KeyTransferLogger)
        {
            this.KeyTransferLogger = KeyTransferLogger;

        }


        /// <summary>
        /// keyTransfer with option to use Json to start from certain state 
        /// </summary>
        /// <param name="guidParent"></param>
        /// <param name="aMeterKeys"> its startingState may be Step2_WrappTheKeys or Step3_KeyTransfer or Step4_UpdateHeadEndKeys  </param>
        /// <returns></returns>
        public async Task keyTransfer(Guid guidParent, AMeterKeys aMeterKeys)
        {
            try
            {
               KeyWrapBaseState s0 = createS0(aMeterKeys);
                // A do-while fits here because createS0 never returns null, so the first state
                // always runs.
                do
                {

                   await s0.doAndNext();
                   s0 = s0.nextState;
                }
                while (s0 != null);
            }
            catch (Exception ex)
            {
                throw; //to help sync one
            }
        }

      

        #region needing HES team because use Singleton manager

        public virtual KeyWrapBaseState createS0(AMeterKeys aMeterKeys)
        {

            KeyWrapBaseState s0;
            // States are matched by exact class name through nameof, for example
            // "Step3_KeyTransfer". Any other value, including null, starts at Step2_WrappTheKeys.
            // Starting at a later state skips the earlier ones and whatever they would have handed
            // on.
            switch (aMeterKeys.startingState)
            {
                
                case nameof(Step2_WrappTheKeys):
                    s0 = new Step2_WrappTheKeys();
                    break;

                case nameof(Step3_KeyTransfer):
                    s0 = new Step3_KeyTransfer();
                    break;

                case nameof(Step4_UpdateHeadEndKeys):
                    s0 = new Step4_UpdateHeadEndKeys();
                    break;

                default:
                    s0 = new Step2_WrappTheKeys();
                    break;
            }
            s0.initializeWhenJumpCurrentState(aMeterKeys, KeyTransferLogger, aMeterKeys.jsonStartingStateInputData);
            return s0;
        }

        #endregion
    }
}
