/*
 * Gives each meter a first Reading if it lacks one. For meters whose active connection uses
 * DLMS_3099 or DLMS_4055, it sets that reading to a clock-sync XML fragment picked by the meter's
 * calendar. It then passes the whole parameter to BasicServices.SetMetersReadings.
 */
using System;
using DALRETEC.Atomic.Core.Services;
using Contracts;
using System.Collections.Generic;

namespace DALRETEC.Atomic.ClockSync
{
    public class ClockSyncServices
    {
        /// <summary>
        /// Changes the readings inside inputParam in place and returns whatever SetMetersReadings
        /// produces.
        /// </summary>
        public virtual async System.Threading.Tasks.Task<HeadEndServiceParameter> sync(HeadEndServiceParameter inputParam)
        {

            foreach (AmeterReadings ameterReading in inputParam.MetersReadings)
            {
                // A null or empty list gets a single empty Reading, so Readings[0] below exists.
                if (ameterReading.Readings == null)
                    ameterReading.Readings = new List<Reading>();

                if (ameterReading.Readings.Count == 0)
                    ameterReading.Readings.Add(new Reading());

                if (ameterReading.Meter.getActiveConnectionInteface().ApplicationProtocol == ApplicationProtocol.DLMS_3099 || 
                    ameterReading.Meter.getActiveConnectionInteface().ApplicationProtocol == ApplicationProtocol.DLMS_4055)
                {
                    // Any other calendar value leaves Readings[0] as it was, so a reading added
                    // above goes out empty.
                    if (ameterReading.Meter.calendar == CalendarType.Gregorian)
                    {
                        // "" + 1 becomes the string "1", so Val holds 1.
                        ameterReading.Readings[0].Value = "<Simple Type=\"GregorgianClockSync\"> <Val>" + "" + 1 + "</Val> </Simple>";
                    }
                    else if (ameterReading.Meter.calendar == CalendarType.Jalali)
                    {
                        ameterReading.Readings[0].Value = "<Simple Type=\"JalaliClockSync\"> <Val>" + "" + 1 + "</Val> </Simple>";
                    }

                }

                else if (ameterReading.Meter.getActiveConnectionInteface().ApplicationProtocol == ApplicationProtocol.DLMS_3098)
                {
                }
            }
            // Every meter in the list is sent on, including meters whose reading was not set here.
            return await BasicServices.SetMetersReadings(inputParam);
        }
    }
}
