/*
 * Prepares a meter that is reached through a data concentrator and checks that the needed keys are
 * present before association. The branch depends on the concentrator's runtime type. A DigitalDcu,
 * or a subclass, has its own keys checked. A LyDc12, or a subclass, has the meter put into or out
 * of transparent mode depending on the requested readings, and then has the meter's keys checked.
 * Any other type throws. parentDc must be non-null here; CheckMeterInformationState only routes
 * here when it is set.
 */
using Contracts;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.LockingClasses;
using DALRETEC.Atomic.Core.CosemApdus;
using System;
using DALRETEC.Atomic.Core.DataConcentratorSpecific_Packets;
using DALRETEC.Atomic.Core.HeadEndModels.Dcus;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Core.StateMachine.HeMeterReadingsStateComponents;
using DALRETEC.Atomic.RF;
using Hes.Models;
using Hes.Models.LockingStates;
using Hes.Models.TransportLayers;
using static DALRETEC.Atomic.Core.DataConcentratorSpecific_Packets.LyDc12DirectToMeterWrapper;
using static DALRETEC.Atomic.Core.DataConcentratorSpecific_Packets.LyDc12DirectToMeterWrapper.PlcOrRs485;
using DALRETEC.Atomic.Core.HeadEndModels.Meter.DlmsCosemMeterChildren;
using System.Threading.Tasks;
using DALRETEC.Atomic.Core.HeadEndModels;
using System.Collections.Generic;

namespace DALRETEC.Atomic.Core.StateMachine.ChildrenHeMeterReadingState
{
    public class InitialDcAndCheckInformation : DlmsStateFoundMeter
    {
        public override string STATE_TAG
        {
            get { return "InitialDcAndCheckInformation"; }
        }
       
        public InitialDcAndCheckInformation(DlmsStateMachine hemeterReadings,
            DlmsCosemMeter meterParent) : base(hemeterReadings, meterParent) { }

        protected override async Task stateProcessAsync()
        {
            if (meterParent.parentDc.GetType() == typeof(DigitalDcu) || meterParent.parentDc.GetType().IsSubclassOf(typeof(DigitalDcu)))
            {
                // For this concentrator type the concentrator itself is passed to the key check,
                // so missing keys on the concentrator block the reading.
                List<Error> resParent = CheckMeterInformationState.checkAllMeterKeysAndInformations(meterParent.parentDc);
                if (resParent.Count != 0)
                {
                    foreach (var rs in resParent)
                    {
                        readingsError(hemeterReadings.ameterReadings.Readings,
                         new ReadingQuality(rs));
                    }
                    nextState = new AllErrorServiceReportState(hemeterReadings);

                }
                else
                {
                    // >>if all informations is set so make association then Request Data
                    nextState = new MakingAssociationState(hemeterReadings, meterParent);

                }
                return;
            }
            else if (meterParent.parentDc.GetType() == typeof(LyDc12) ||
            meterParent.parentDc.GetType().IsSubclassOf(typeof(LyDc12)))
            {
                // When any requested reading has class_id 7 and a logical name other than this
                // one, the meter is reset from transparent mode and goes straight to association
                // with no status check. ToLower makes the comparison case-insensitive.
                if(hemeterReadings.ameterReadings.Readings.Exists(rd=> rd.capture_Definition.class_id ==7 && rd.capture_Definition.logical_name.ToLower() != "0100620102ff" ))
                {
                    ((LyeMeter)meterParent).resetFromTransparentMode();
                    // The meter, not the concentrator, is checked here. The cast to LyeMeter above
                    // throws InvalidCastException for any other meter type.
                    List<Error> resParent = CheckMeterInformationState.checkAllMeterKeysAndInformations(meterParent);
                    if (resParent.Count != 0)
                    {
                        foreach (var rs in resParent)
                        {
                            readingsError(hemeterReadings.ameterReadings.Readings,
                             new ReadingQuality(rs));
                        }
                        nextState = new AllErrorServiceReportState(hemeterReadings);

                    }
                    else
                    {

                        nextState = new MakingAssociationState(hemeterReadings, meterParent);

                    }
                }
                else
                {
                    PlcOrRs485 use;
                    // Plc is always chosen here; Rs485 is never selected in this path.
                    use = PlcOrRs485.Plc;

                    ((LyeMeter)meterParent).changeMeterModeToTransparentCheckStatusRequest(use);

                    List<Error> resMeterItself = CheckMeterInformationState.checkAllMeterKeysAndInformations(meterParent);
                    if (resMeterItself.Count != 0)
                    {
                        foreach (var rs in resMeterItself)
                        {
                            readingsError(hemeterReadings.ameterReadings.Readings,
                               new ReadingQuality(rs));
                        }
                        nextState = new AllErrorServiceReportState(hemeterReadings);

                    }
                    else
                    {

                        // In transparent mode the concentrator is first asked whether the meter is
                        // online, through CheckMeterStatusState, before any association is made.
                        nextState = new CheckMeterStatusState(hemeterReadings, meterParent);
                    }
                }
               
            }
            else
                throw new Exception("Unknown DataConcentrator!");
        }
    }
}
