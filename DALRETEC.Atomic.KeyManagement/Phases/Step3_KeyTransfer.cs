/*
 * Builds one array TLV from the wrapped keys, taken from Step2_WrappTheKeys or preloaded when this
 * state runs first, and sends it as the key transfer action argument. The chain moves on to
 * Step4_UpdateHeadEndKeys only when ResultChecker judges the meter's reply a success.
 */
using Contracts;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core;
using DALRETEC.Atomic.Core.Services;
using DALRETEC.Atomic.KeyManagement.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using DALRETEC.Atomic.KeyManagement.KeyTransferResultLogger;

namespace DALRETEC.Atomic.KeyManagement.Phases
{
    /// <summary>
    /// Writes the wrapped keys to the meter's security setup object in a single key transfer action.
    /// </summary>
    public class Step3_KeyTransfer : KeyWrapBaseState
    {
        public List<KeyTransferData> KeyTransferDatas { get; set; }


        public override async Task process()
        {
            try
            {


                Capture_Definition CD_KeyTransfer = new Capture_Definition()
                {
                    class_id = MeterObjectsInformation.SECURITY_SETUP_KEY_TRANSFER.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.SECURITY_SETUP_KEY_TRANSFER.attribute_id,
                    logical_name = MeterObjectsInformation.SECURITY_SETUP_KEY_TRANSFER.instance_id
                };

                // The array's element count equals KeyTransferDatas.Count, with one two-field
                // structure per key, so two keys give an array of two structures. A null
                // KeyTransferDatas throws here, and the catch below treats it as a failed
                // transfer.
                TLV[] tlvArrayObjects = new TLV[KeyTransferDatas.Count];

                for (int i = 0; i < KeyTransferDatas.Count; i++)
                {
                    tlvArrayObjects[i] = KeyTransferDatas[i].toTLV();
                }

                // The request goes out as an Action, not a Get or a Set, on the object that the
                // Capture_Definition above describes.
                var reading = await BasicServices.SingleGetSetAction(
                    aMeterKeys.meter, new Reading()
                    {
                        capture_Definition = CD_KeyTransfer,
                        ValueTLV = new TLV(Data_Formats.Data.array, (uint)KeyTransferDatas.Count, tlvArrayObjects)
                    },
                    BasicServices.GetSetAction.Action
                    , 0
                    , false);

                success = ResultChecker.SingleCheckSuccess(reading);

                if (!success)
                {
                    // When the meter reports failure, the reading qualities' comments are logged.
                    // An exception takes the catch path instead, which logs its message. In both
                    // cases success is false, so createNextState returns null.
                    KeyTransferLogger.log(reading.LatestReadingQualities, " Transfering The Key(s) ");
                }

            }
            catch (Exception ex)
            {
                KeyTransferLogger.log(false, " Transfering The Key(s) " + ex.Message);
                success = false;
            }
        }
        public override KeyWrapBaseState createNextState()
        {
            if (success) { return new Step4_UpdateHeadEndKeys(); }
            else { return null; }

        }

    }
}
