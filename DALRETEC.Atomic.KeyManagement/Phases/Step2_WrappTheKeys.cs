/*
 * Wraps every key in aMeterKeys.keys under aMeterKeys.Kek and hands the wrapped hex values to the
 * Step3_KeyTransfer state that follows. Keys and the key-encryption key are held as hex strings,
 * turned into bytes for AES_KeyWrap and turned back into hex with ConvertToHexStringWithout.
 */
using Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using DALRETEC.Atomic.KeyManagement.KeyWrap_Management;
using DALRETEC.Atomic.KeyManagement.Model;

namespace DALRETEC.Atomic.KeyManagement.Phases
{
    public class Step2_WrappTheKeys : KeyWrapBaseState
    {
        private List<KeyTransferData> returnKeys;


        public override async Task process()
        {
            try
            {
                // The list is created fresh on each run. If any key fails, the catch logs the
                // exception text and marks the step failed, so no transfer state follows and
                // partly wrapped keys are never sent.
                returnKeys = new List<KeyTransferData>();
                foreach (var key in aMeterKeys.keys)
                {
                    returnKeys.Add(new KeyTransferData()
                    {
                        keyId = key.key_id,
                        keyWrapped = Utility.ConvertToHexStringWithout(AES_KeyWrap.WrapKey(Utility.FillBytesByHexString(aMeterKeys.Kek.value), Utility.FillBytesByHexString(key.value)).ToArray())
                    });

                }
            }
            catch (Exception ex)
            {
                KeyTransferLogger.log(false, "Wrapping The Key(s) " + ex.Message);
                success = false;
            }
        }
        public override KeyWrapBaseState createNextState()
        {
            if (success) { return new Step3_KeyTransfer(); }
            else { return null; }


        }

        public override void initializeNextState()
        {
            base.initializeNextState();
            // This check runs after the base call, which has already created and set up nextState.
            // On failure nextState is null and the block is skipped. The type test lets
            // Step3_KeyTransfer or a subclass through before the cast.
            if (success)
                if (nextState.GetType().IsSubclassOf(typeof(Step3_KeyTransfer)) || nextState.GetType() == typeof(Step3_KeyTransfer))
                {
                    ((Step3_KeyTransfer)nextState).KeyTransferDatas = returnKeys;
                }
        }

    }
}
