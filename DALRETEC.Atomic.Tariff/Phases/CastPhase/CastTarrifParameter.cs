/*
 * Builds a meter tariff parameter from a tariff definition by mapping each of its lists (special
 * days, seasons, weeks, days) into the matching meter table, in input order. Cast reads the
 * meter's calendar type and name to choose how dates are parsed and which script table object the
 * day actions point at. It hands the day list to the script table manager for the script list. It
 * then edits the caller's day lists in place, so the input is changed by the call. The HXE
 * subclass pads and checks names on the same input objects before delegating to the common cast.
 * The two private helpers each read one register assignment from the meter with a single GET.
 */
using Contracts;
using DALRETEC.Atomic.Core;
using DALRETEC.Atomic.Core.Classes.Class6_Objects;
using DALRETEC.Atomic.Core.Model.BlueBookModels.RegisterActivation;
using DALRETEC.Atomic.Core.Services;
using DALRETEC.Atomic.Tariff.Models;
using DALRETEC.Atomic.Tariff.ScriptTableFactoriesAndAbstraction;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Tariff.Phases.CastPhase
{
    /// <summary>
    /// Turns a tariff definition into the meter-side structures: special days, calendar, seasons,
    /// weeks, day profiles and scripts.
    /// </summary>
    public class CastTarrifParameter
    {
        /// <summary>
        /// Its calendar type sets how season start dates are parsed, and its name sets the script
        /// table instance id used by every day action.
        /// </summary>
        Meter meter;
        /// <summary>
        /// Builds the script list from the days; Cast calls it once, before pruning the switch
        /// lists.
        /// </summary>
        IScriptTableManager scriptTableManager;

        public const int RESERVED_CONNECT_SCRIPT_FID2 = 8;
        public const int RESERVED_DISCONNECT_SCRIPT_FID2 = 9;

        /// <summary>
        /// Both references are stored as given; a null meter only fails once Cast reads its
        /// calendar type.
        /// </summary>
        public CastTarrifParameter(Meter meter, IScriptTableManager scriptTableManager)
        {
            this.meter = meter;
            this.scriptTableManager = scriptTableManager;
        }


        /// <summary>
        /// Virtual so a meter family can rewrite the input DTOs before the common mapping. The
        /// result is a new object on each call, but the input's switch lists stay pruned
        /// afterwards.
        /// </summary>
        public virtual MeterTariffParameter Cast(TariffParameter tariffParameter)
        {
            MeterTariffParameter meterTariffParameter = new MeterTariffParameter();
            // Every list in the result starts empty, so an empty input list yields an empty table
            // rather than null.
            meterTariffParameter.SpecDayEntries = new SpecDayEntries() { specialDayEntries = new List<SpecDayEntry>() };
            // Special day indexes count up from 1 in input order, so three entries get indexes 1,
            // 2 and 3.
            ushort i = 1;
            // Entries are added in input order with no check for duplicate day codes or dates.
            foreach (SpecialDayDTO mSpecDayDTO in tariffParameter.SpecialDays)
            {
                SpecDayEntry specDayEntry = new SpecDayEntry()
                {
                    day_id = mSpecDayDTO.DayCode,
                    index = i,
                    specialday_date = HE_Date.ParseWildCarded(mSpecDayDTO.AffectedDate)
                };

                meterTariffParameter.SpecDayEntries.specialDayEntries.Add(specDayEntry);

                i++;
            }

            // Only the name is carried over; the calendar gets nothing else from the tariff
            // definition.
            meterTariffParameter.Calendar = new Calendar() { name = tariffParameter.CalendarName };

            meterTariffParameter.SeasonProfile = new SeasonProfile() { seasons = new List<Season>() };


            // Season start dates are parsed in the calendar the meter uses, Jalali or Gregorian.
            HE_DatetimeWildCarded.GregorianJalali mGregorianJalali = meter.calendar == CalendarType.Jalali ? HE_DatetimeWildCarded.GregorianJalali.Jalali : HE_DatetimeWildCarded.GregorianJalali.Gregorian;
            // Seasons keep input order; they are not sorted by start date.
            foreach (SeasonDTO mSeason in tariffParameter.Seasons)
            {
                Season season = new Season()
                {
                    season_profile_name = mSeason.Name,
                    week_name = mSeason.WeekCode,
                    season_start = HE_DatetimeWildCarded.Parse(mSeason.StartDateTime,mGregorianJalali)

                };

                meterTariffParameter.SeasonProfile.seasons.Add(season);
            }

            meterTariffParameter.WeekProfileTable = new WeekProfileTable() { weeks = new List<WeekProfile>() };

            foreach (WeekDTO mWeek in tariffParameter.Weeks)
            {
                // Each weekday is mapped to a day code by name, so a week refers to day profiles
                // only through these codes.
                WeekProfile weekProfile = new WeekProfile()
                {
                    week_profile_name = mWeek.WeekCode,
                    friday = mWeek.FriDayCode,
                    monday = mWeek.MonDayCode,
                    saturday = mWeek.SatDayCode,
                    sunday = mWeek.SunDayCode,
                    thursday = mWeek.ThuDayCode,
                    tuesday = mWeek.TueDayCode,
                    wednesday = mWeek.WedDayCode
                };

                meterTariffParameter.WeekProfileTable.weeks.Add(weekProfile);
            }

            meterTariffParameter.DayProfileTable = new DayProfileTable() { dayProfiles = new List<DayProfile>() };

            // Scripts are built from the days before the loop below removes switches whose
            // selector is 0.
            meterTariffParameter.ScriptList = scriptTableManager.createScripts(tariffParameter.Days);


            foreach (DayDTO day in tariffParameter.Days)
            {
                // One profile per input day, built even when every switch of that day is removed
                // below, which leaves an empty schedule.
                DayProfile dayProfiles = new DayProfile() { day_id = day.DayCode };

                //remove switches with zero
                day.RegistersSwitchs.RemoveAll(rsd => rsd.ScriptSelector == 0);

                // Ordering compares Time as text, so times must share one format to sort by clock;
                // "9:00" sorts after "10:00".
                IOrderedEnumerable<RegistersSwitchDTO> ordered = day.RegistersSwitchs.OrderBy(p => p.Time);
                // Meters whose name contains "LYE" point day actions at a different script table
                // object than all other meters.
                string instance_id = meter.Name.Contains("LYE") ? MeterObjectsInformation.SelriViaCOSEM_TARIFFICATION_SCRIPT_TABLE_PASSIVE_SCRIPTS.instance_id : MeterObjectsInformation.COSEM_TARIFFICATION_SCRIPT_TABLE_ACTIVE_SCRIPTS.instance_id;

                // Actions are appended in the sorted order, so the schedule follows the text order
                // of the times.
                foreach (RegistersSwitchDTO mRegistersSwitchDTO in ordered)
                {
                    // Only hours, minutes and seconds are kept; a time such as "1.02:00" loses its
                    // day part.
                    TimeSpan timeSpan = TimeSpan.Parse(mRegistersSwitchDTO.Time);
                    // For a time of "13:05:30" the start time text is
                    // "Hour=13;Minute=5;Second=30", with no zero padding. A time TimeSpan cannot
                    // parse throws out of Cast.
                    DayProfileAction dayProfileAction = new DayProfileAction(instance_id)
                    {
                        start_time = HE_Time.ParseWildCarded("Hour=" + timeSpan.Hours.ToString() + ";Minute=" + timeSpan.Minutes.ToString() + ";Second=" + timeSpan.Seconds.ToString()),
                        script_selector = mRegistersSwitchDTO.ScriptSelector
                    };
                    dayProfiles.day_schedule.Add(dayProfileAction);
                }

                meterTariffParameter.DayProfileTable.dayProfiles.Add(dayProfiles);
            }

            // Copied as is, with no conversion to the meter's calendar.
            meterTariffParameter.activationTime = tariffParameter.ActivationTime;

            return meterTariffParameter;
        }

        /// <summary>
        /// Returns null on any failure, including a value that is not an ObjectDefinition array.
        /// The reading is recorded only if the GET returned.
        /// </summary>
        async Task<IEnumerable<ObjectDefinition>> GetActivationEenergyRegisterAssignment(AmeterReadings meterReadings)
        {
            Reading reading = new Reading();
            try
            {
                RegisterActivation_Energy_Object registerActivation_Energy_Object = new RegisterActivation_Energy_Object();
                // Addresses the register assignment attribute of the energy register activation
                // object.
                Capture_Definition registerAssignment = new Capture_Definition
                {
                    class_id = registerActivation_Energy_Object.classId,
                    attributeOrMethod_index = registerActivation_Energy_Object.registerAssignment.attribute,
                    logical_name = registerActivation_Energy_Object.instanceId
                };

                // If the GET throws, the method returns null before anything is added to the
                // readings.
                reading = await BasicServices.SingleGetSetAction(meterReadings.Meter,
                  new Reading { capture_Definition = registerAssignment },
                  BasicServices.GetSetAction.Get);

                meterReadings.Readings.Add(reading);


                // The reading is already recorded here, so a value of another type is kept in the
                // readings even though the method returns null.
                return ((ObjectDefinition[])reading.ValueTLV.val);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Works the same way as the energy version but reads the maximum demand register
        /// activation object, with the same null and recording rules.
        /// </summary>
        async Task<IEnumerable<ObjectDefinition>> GetMaximumDemandRegisterAssignment(AmeterReadings meterReadings)
        {
            Reading reading = new Reading();
            try
            {
                RegisterActivation_MaximimDemand_Object registerActivation_MaximimDemand_Object = new RegisterActivation_MaximimDemand_Object();
                Capture_Definition registerAssignment = new Capture_Definition
                {
                    class_id = registerActivation_MaximimDemand_Object.classId,
                    attributeOrMethod_index = registerActivation_MaximimDemand_Object.registerAssignment.attribute,
                    logical_name = registerActivation_MaximimDemand_Object.instanceId
                };

                reading = await BasicServices.SingleGetSetAction(meterReadings.Meter,
                  new Reading { capture_Definition = registerAssignment },
                  BasicServices.GetSetAction.Get);

                meterReadings.Readings.Add(reading);


                // A value that is not an ObjectDefinition array throws here and is turned into
                // null by the catch.
                return ((ObjectDefinition[])reading.ValueTLV.val);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }





    /// <summary>
    /// Pads season names and week codes to exactly 6 characters with trailing zeros before the
    /// common cast, and rejects longer ones.
    /// </summary>
    public class CastTarrifParameterOldHxe : CastTarrifParameter
    {


        public CastTarrifParameterOldHxe(Meter meter, IScriptTableManager scriptTableManager) : base(meter, scriptTableManager)
        {

        }
        /// <summary>
        /// Changes the caller's DTOs in place, so the padded names stay after the call. Checks run
        /// one item at a time, so a long name late in a list throws after earlier items were
        /// already padded. Day codes and special days are not touched.
        /// </summary>
        public override MeterTariffParameter Cast(TariffParameter tariffParameter)
        {

            foreach (SeasonDTO mSeason in tariffParameter.Seasons)
            {
                // A name of 7 or more characters throws; "W1" becomes "W10000".
                if (mSeason.Name.Length > 6)
                {
                    throw new Exception("Old HXE meters must have season name with len = 6");
                }
                if (mSeason.Name.Length < 6)
                {
                    // An empty name becomes "000000"; a null name throws before padding.
                    while (mSeason.Name.Length < 6)
                    {
                        mSeason.Name += "0";
                    }
                }
            }

            // Season week codes are padded the same way as week codes below, so both sides still
            // match.
            foreach (SeasonDTO mSeason in tariffParameter.Seasons)
            {
                // A week code of 7 or more characters throws with the week name message, even
                // though it was read from a season.
                if (mSeason.WeekCode.Length > 6)
                {
                    throw new Exception("Old HXE meters must have week name with len = 6");
                }
                if (mSeason.WeekCode.Length < 6)
                {
                    while (mSeason.WeekCode.Length < 6)
                    {
                        mSeason.WeekCode += "0";
                    }
                }
            }

            // Week codes in the week table get the same padding, so a season's "W1" and a week's
            // "W1" both become "W10000".
            foreach (WeekDTO mWeek in tariffParameter.Weeks)
            {

                if (mWeek.WeekCode.Length > 6)
                {
                    throw new Exception("Old HXE meters must have week name with len = 6");
                }
                if (mWeek.WeekCode.Length < 6)
                {
                    while (mWeek.WeekCode.Length < 6)
                    {
                        mWeek.WeekCode += "0";
                    }
                }

            }

            // The base cast receives the padded names and codes and applies the common mapping.
            return base.Cast(tariffParameter);

        }
    }


}
