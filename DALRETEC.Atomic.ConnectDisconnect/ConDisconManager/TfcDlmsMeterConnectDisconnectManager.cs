/*
 * Runs a connect/disconnect request for one meter either immediately, through a connect/disconnect
 * action, or by turning the request's seasons, weeks and days into the meter's connect/disconnect
 * calendar. MeterConnectDisconnect builds the logger first, then branches on imediately. For the
 * schedule path, Cast converts the input into season, week and day tables and gives each day's
 * register switches a script selector. SetMeterConDisconCalendar then hands those tables to
 * ConDisconCalendar, which writes them in order. Exceptions on the schedule path propagate to the
 * caller, while the immediate path logs them as a failed result.
 */
using Contracts;
using DALRETEC.Atomic.ConnectDisconnect.ConDisconBusiness;
using DALRETEC.Atomic.ConnectDisconnect.ConDisconManager.TfcBySchedulePhases;
using DALRETEC.Atomic.ConnectDisconnect.Models;
using DALRETEC.Atomic.Core;
using DALRETEC.Atomic.Core.Services;
using DALRETEC.Atomic.Tariff.Models;
using Hes.Models.ConnectDisconnect;
using Hes.Models.ConnectDisconnect.ResultLogger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.ConnectDisconnect.ConDisconManager
{
    public class TfcDlmsMeterConnectDisconnectManager : IMeterConnectDisconnectManager
    {

        /// <summary>
        /// The request is shared by every step, and Cast also writes ScriptSelector back into its
        /// register switches.
        /// </summary>
        public TfcConnectDisconnectInput tfcConnectDisconnectInput;
        public Meter meter;
        public TfcDlmsMeterConnectDisconnectManager(TfcConnectDisconnectInput tfcConnectDisconnectInput , Meter meter)
        {
            this.tfcConnectDisconnectInput = tfcConnectDisconnectInput;
            this.meter = meter;
        }

        public override async Task MeterConnectDisconnect()
        {
            // Created before branching because both paths and the calendar writer log through it.
            ConnectDisconnectLogger = createConnectDisconnectLogger();

            if (!tfcConnectDisconnectInput.imediately)
                await MeterConnectDisconnectBySchedule();
            else
                await MeterConnectDisconnectByAction();
        }

        public async Task MeterConnectDisconnectBySchedule()
        {
            try
            {
                var tariffParameter = Cast();
                await SetMeterConDisconCalendar(tariffParameter);
            }
            catch (Exception ex)
            {
                // Rethrown, so errors from Cast, such as an unparseable time or a rate code with
                // no digit, reach the caller instead of being logged here.
                throw;
            }

        }

        public async Task MeterConnectDisconnectByAction()
        {

            try
            {
                var ConnectDisconnectAction = new ConnectDisconnectAction(ConnectDisconnectLogger);
                // Value throws if ConnectOrDisconnect is null; that and any other failure is
                // logged as a failed result.
                await ConnectDisconnectAction.run(meter, tfcConnectDisconnectInput.ConnectOrDisconnect.Value);
            }
            catch (Exception ex)
            {
                // The exception message is appended so the logged failure shows why the action did
                // not run.
                ConnectDisconnectLogger.log(false, "Connect/Disconnect Operation Failed: " + ex.Message);
            }
        }

        public virtual IConnectDisconnectLogger createConnectDisconnectLogger()
        {
            // Async requests log against the meter and RequestId. Otherwise the sync logger fills
            // connectDisconnectResultDetail, which the service supplies per meter for sync calls
            // and leaves null for async ones.
            return tfcConnectDisconnectInput.syncAsync == ServiceEnums.MdmRequestSyncAsyncType.Async ?
                (IConnectDisconnectLogger)new AsyncConnectDisconnectLogger(meter, tfcConnectDisconnectInput.RequestId) : new SyncConnectDisconnectLogger(connectDisconnectResultDetail);
        }


        /// <summary>
        /// Builds the calendar parameter from the request in two passes over Days. The first pass
        /// assigns a script selector to every register switch, and the second builds each day
        /// profile from those selectors, so the passes must stay in this order.
        /// </summary>
        public ConDisconCalendarfParameter Cast()
        {
            var res = new ConDisconCalendarfParameter();

            //------------------ COSEM_SEASON_PROFILE

            res.SeasonProfile = new SeasonProfile
            {
                seasons = new List<Season>()
                
            };

            // Any calendar type other than Gregorian is parsed as Jalali.
            var calendar = meter.calendar == CalendarType.Gregorian ? HE_DatetimeWildCarded.GregorianJalali.Gregorian : HE_DatetimeWildCarded.GregorianJalali.Jalali;

            foreach (var s in tfcConnectDisconnectInput.Seasons)
            {
                var season = new Season()
                {
                    season_profile_name = s.Name,
                    week_name = s.WeekCode,
                    season_start = HE_DatetimeWildCarded.Parse(s.StartDateTime , calendar)
                };
                res.SeasonProfile.seasons.Add(season);
            }
            //COSEM_WEEK_PROFILES

            res.WeekProfileTable = new WeekProfileTable
            {
                weeks = new List<WeekProfile>()
            };

            // Each week's weekday slots hold day codes, copied unchanged from the request.
            foreach (var w in tfcConnectDisconnectInput.Weeks)
            {
                var WeekProfile = new WeekProfile
                {
                    week_profile_name = w.WeekCode,
                    friday = w.FriDayCode,
                    monday = w.MonDayCode,
                    saturday = w.SatDayCode,
                    sunday = w.SunDayCode,
                    thursday = w.ThuDayCode,
                    tuesday = w.TueDayCode,
                    wednesday = w.WedDayCode
                };
                res.WeekProfileTable.weeks.Add(WeekProfile);
            }

            //------ Days

            res.DayProfileTable = new DayProfileTable { dayProfiles = new List<DayProfile>() };

            var ScriptList = new List<ScriptAction>();
            foreach (var d in tfcConnectDisconnectInput.Days)
            {
                // ---> Switch For Disconnector Device Type !

                foreach (var s in d.RegistersSwitchs)
                {
                    // here RegisterSwitch.registerRateCodes.Count is always one item
                    if (meter.Name.Contains("LYE"))
                    {
                        // source -> DALRETEC.Atomic.Tariff.Models.DayProfileTableManipulations.toTLV( dayProfileTable ) ,
                        // hear check this code block , is rate code have Digit , and assign this digit to property ScriptSelector of instance RegistersSwitchs,ScriptSelector Type is UShort 
                        bool HaveDigit = false;
                        // Only the first rate code is read, and only its first digit becomes the
                        // selector: "T3" gives 3 and "T12" gives 1.
                        foreach (var item in s.registerRateCodes[0].RateCode.ToArray())
                        {
                            if (Char.IsDigit(item))
                            {
                                s.ScriptSelector = Convert.ToUInt16(item.ToString());
                                HaveDigit = true;
                                break;
                            }
                        }
                        // A rate code with no digit at all aborts the whole cast, and the
                        // exception leaves the schedule path.
                        if (!HaveDigit)
                        {
                            throw new Exception("RateCodes Problem and cannot be parsed as numbers");
                        }
                      
                    }
                    else
                    {
                        var checkForUpdate = new ScriptAction();
                        // Register 1 supplies the energy rate code and register 2 the demand rate
                        // code. Other register ids are ignored, which leaves that code at its
                        // default.
                        foreach (var r in s.registerRateCodes)
                        {
                            switch (r.registerId)
                            {
                                case 1: // energy
                                    checkForUpdate.ActiveEnergyRateCode = r.RateCode;
                                    break;
                                case 2: // demand
                                    checkForUpdate.MaximumDemandRateCode = r.RateCode;
                                    break;
                            }
                        }

                        // Switches with the same energy and demand pair share one script; a pair
                        // matches only if both codes are equal.
                        var existScriptAction = ScriptList.FirstOrDefault(script => script.ActiveEnergyRateCode == checkForUpdate.ActiveEnergyRateCode
                        && script.MaximumDemandRateCode == checkForUpdate.MaximumDemandRateCode);
                        if (existScriptAction != null)
                            s.ScriptSelector = existScriptAction.ScriptIdentifier;
                        else
                        {
                            // Identifiers are numbered from 1 in order of first appearance: the
                            // pairs (A,X), (B,X), (A,X) get selectors 1, 2, 1. The script keeps
                            // the Time of the first switch that introduced its pair.
                            var temp = new ScriptAction
                            {
                                Time = s.Time,
                                ScriptIdentifier = (ushort)(ScriptList.Count + 1)
                            };
                            temp.ActiveEnergyRateCode = checkForUpdate.ActiveEnergyRateCode;
                            temp.MaximumDemandRateCode = checkForUpdate.MaximumDemandRateCode;

                            s.ScriptSelector = temp.ScriptIdentifier;

                            ScriptList.Add(temp);
                        }
                    }
                }
            }

            res.ScriptList = ScriptList;

            foreach (var d in tfcConnectDisconnectInput.Days)
            {
                var dp = new DayProfile
                {
                    day_id = d.DayCode
                };

                // Switches are placed into the day schedule in order of their Time value.
                var regSwitches = d.RegistersSwitchs.OrderBy(p => p.Time);
                var attributeIndex = meter.Name.Contains("LYE") ? MeterObjectsInformation.SelriViaCOSEM_DISCONNECTOR_SCRIPT_TABLE.instance_id : MeterObjectsInformation.SelriViaCOSEM_DISCONNECTOR_SCRIPT_TABLE.instance_id;
                foreach (var r in regSwitches)
                {
                    // TimeSpan.Parse throws on a malformed time. "06:30:00" becomes
                    // Hour=6;Minute=30;Second=0 for the wildcarded time.
                    var dt = TimeSpan.Parse(r.Time);
                    var DayProfileAction = new DayProfileAction(attributeIndex);

                    DayProfileAction.start_time = HE_Time.ParseWildCarded("Hour=" + dt.Hours.ToString() + ";Minute=" + dt.Minutes.ToString() + ";Second=" + dt.Seconds.ToString());
                    // This selector was assigned in the first pass over Days and is either a
                    // rate-code digit or a script identifier.
                    DayProfileAction.script_selector = r.ScriptSelector;
                    dp.day_schedule.Add(DayProfileAction);
                }
                res.DayProfileTable.dayProfiles.Add(dp);
            }

            return res;
        }


        private async Task SetMeterConDisconCalendar(ConDisconCalendarfParameter tariffParameter)
        {
            try
            {
                // RequestId becomes the GUID handed to every calendar sub-phase.
                ConDisconCalendar conDisconCalendar = new ConDisconCalendar(ConnectDisconnectLogger, tfcConnectDisconnectInput.RequestId);
                // A false result means a sub-phase stopped the sequence, so no success message is
                // logged.
                if (!await conDisconCalendar.set(meter, tariffParameter.SeasonProfile, tariffParameter.WeekProfileTable, tariffParameter.DayProfileTable))
                    return;
                ConnectDisconnectLogger.log(true, "Connect/Disconnect Setup Operation Is Completed Succefully");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
