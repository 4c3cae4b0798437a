/*
 * Chooses whether the readings go to the meter as one list request or as normal single requests,
 * and hands that tag to BuildMeterRequestsState. The choice rests on the basic request type, the
 * number of readings, whether the meter enables the list service for that type, and whether the
 * readings share one priority.
 */
using Contracts;
using static Contracts.Enums;
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using Hes.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
namespace DALRETEC.Atomic.Core.StateMachine
{
    internal class DetectRequestTypeState : DlmsStateFoundMeter
    {
        public override string STATE_TAG => nameof(DetectRequestTypeState);

        public DetectRequestTypeState(DlmsStateMachine hemeterReadings, DlmsCosemMeter meterParent) : base(hemeterReadings, meterParent)
        {
        }

        protected override async Task stateProcessAsync()
        {
            nextState = new BuildMeterRequestsState(hemeterReadings, meterParent, Detect(hemeterReadings.mdmBasicRequestType, hemeterReadings.ameterReadings.Readings, meterParent.Aare));
        }

        /// <summary>
        /// The list tag needs all of: at least two readings, no more than the meter's
        /// MAX_NUMBER_OF_READINGS_IN_PER_REQUEST, the matching list service enabled, and one
        /// priority across all readings; otherwise the normal tag is returned. Example: 3 readings
        /// of equal priority, a maximum of 10 and get-list enabled give Get_Request_With_List,
        /// while a single reading always gives Get_Request_Normal.
        /// </summary>
        public TAG Detect(MdmBasicRequestType mdmBasicRequestType,List<Reading> readings, CosemApdus.AcseApduChildren.AARE.AARE_apdu aare)
        {
            // With an empty list the distinct count is 0, so this is false and the later
            // readingsCount > 1 test still yields the normal tag.
            var hasDifferentPriority = readings.Select(rd => rd.priority).Distinct().Count() > 1;
            var readingsCount = readings.Count();
            switch (mdmBasicRequestType)
            {
                case MdmBasicRequestType.Get:
                    if (readingsCount <= meterParent.MAX_NUMBER_OF_READINGS_IN_PER_REQUEST
                        && readingsCount > 1
                        && meterParent.isGetListEnabled()
                        && !hasDifferentPriority)
                        return TAG.Get_Request_With_List;
                    else
                        return TAG.Get_Request_Normal;
                case MdmBasicRequestType.Set:
                    if (readingsCount <= meterParent.MAX_NUMBER_OF_READINGS_IN_PER_REQUEST
                        && readingsCount > 1
                        && meterParent.isSetListEnabled()
                        && !hasDifferentPriority)
                        return TAG.Set_Request_With_List;
                    else
                        return TAG.Set_Request_Normal;
                case MdmBasicRequestType.Action:
                    if (readingsCount <= meterParent.MAX_NUMBER_OF_READINGS_IN_PER_REQUEST
                        && readingsCount > 1
                        && meterParent.isActionListEnabled()
                        && !hasDifferentPriority)
                        return TAG.Action_Request_With_List;
                    else
                        return TAG.Action_Request_Normal;
                default:
                    // Any other request type ends the state with an exception instead of a tag.
                    throw new Exception("Type Of the Request is unknown");
            }

        }

    }
}
