/*
 * Sends each prepared request of the state machine to the meter as a transparent data-forwarding
 * packet and stores the reply bytes on the request. A slave abnormal response or an exception
 * gives that reading an error quality. Any request flagged as failed routes the machine to
 * SendingFailureState; otherwise it goes to SettingOutputState.
 */
using Contracts;
using Velvovik.ApplicationLayer.ApplicationLayerFrameChildren;
using Velvovik.ApplicationLayer.Components.DataUnitFrames.DataFrameDataForwardingChildren;
using Velvovik.ApplicationLayer.Components.DataUnitFrames.DataFrameDataForwardingChildren.Components;
using Solnevik.Models;
using System;
using System.Threading.Tasks;
using Hes.Models;

namespace Solnevik.Core.OnDemandStates
{
    public class SendingState : SolnevikState
    {
        public override async Task doTheProcess()
        {
            foreach (SolnevikUriReading buildReading in this.solnevikStateMachine.buildReadings)
            {
                try
                {
                    DataForwarding  res = await this.solnevikMeter.sendAndReceiveDataForwardingPacket(buildReading);
                    // On an abnormal slave response, answer is not assigned here, so
                    // SettingOutputState, which only decodes non-null answers, has nothing new to
                    // decode for this reading.
                    if(((F1TransparentForwarding)res.dataFrameDataForwarding).transparentForwardingOfContent.slaveResponse == F1TransparentForwardingContent.SlaveResponse.SlaveAbnormalResponse)
                    {
                        readingError(buildReading.reading, new ReadingQuality(Errors.SOLNEVIK_ABNORMAL_RESPONSE, SystemIdentifierCode.ITA_SERVICE));
                    }else
                        buildReading.answer = ((F1TransparentForwarding)res.dataFrameDataForwarding).transparentForwardingOfContent.DataBytes;
                }
                catch (Exception)
                {
                    readingError(buildReading.reading, new ReadingQuality(Errors.DATA_TRANSFERING_ERROR, SystemIdentifierCode.ITA_SERVICE));
                    // Only exceptions set this flag. An abnormal response therefore does not count
                    // as a send failure when createNextState chooses between SendingFailureState
                    // and SettingOutputState.
                    buildReading.failedToSendReceive = true;
                }
            }
        }

        public override string STATE_TAG => nameof(SendingState);

        public override BaseState createNextState(string nextState)
        {
            if (solnevikStateMachine.buildReadings.Exists(m => m.failedToSendReceive))
            {
                return new SendingFailureState();
            }
            else
            {
                return new SettingOutputState();
            }
        }
    }
}
