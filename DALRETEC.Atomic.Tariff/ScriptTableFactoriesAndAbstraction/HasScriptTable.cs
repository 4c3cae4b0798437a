/*
 * Turns the day switches of a calendar into a script list and points each switch's ScriptSelector
 * at one of its scripts, then writes that list to the meter. createScripts groups register 1 and 2
 * rate codes into shared tariff scripts and sends register 3 codes to fixed connect and disconnect
 * identifiers, while recording that a relay is present. set uses that record to decide whether the
 * disconnect control mode (value 4) must be written before the script table. Both steps mutate the
 * incoming switches and a shared list, so the list createScripts returns is the one set is
 * expected to receive.
 */
using Contracts;
using DALRETEC.Atomic.Core.Classes.Class70_Objects;
using DALRETEC.Atomic.Core.Services;
using DALRETEC.Atomic.Tariff.Models;
using DALRETEC.Atomic.Tariff.Phases;
using DALRETEC.Atomic.Tariff.Phases.TarrifsPhase;
using DALRETEC.Atomic.Tariff.TariffResultLogger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Tariff.ScriptTableFactoriesAndAbstraction
{
    /// <summary>
    /// Builds the script list from the day switches. Register 1 and 2 rate codes share tariff
    /// scripts, and register 3 maps to reserved connect and disconnect scripts.
    /// </summary>
    public class HasScriptTable : IScriptTableManager
    {
        /// <summary>
        /// createScripts sets this flag and set reads it, so the same instance must be used for
        /// both calls, with createScripts called first.
        /// </summary>
        protected bool doesIthaveRelay = false;
        /// <summary>
        /// Highest allowed script identifier; tariff identifiers run 1 to 7 and 10 to 31, which
        /// gives 29 distinct rate code pairs before TariffScripts throws.
        /// </summary>
        public const int MAX_TARIFF_RATES_FID2 = 31;
        public const int RESERVED_CONNECT_SCRIPT_FID2 = 8;
        public const int RESERVED_DISCONNECT_SCRIPT_FID2 = 9;
        public virtual async Task<bool> set(ITariffLogger iTariffLogger, Meter meter,
         IList<ScriptAction> scriptList, Guid requestId)
        {
            //**///📋Scritable PHASE📋//**//
            if (doesIthaveRelay)
            {
                // When relay switching is present, the control mode is written before the script
                // table.
                bool resScriptTablePhase = await new DisconnectControlModePhase(iTariffLogger)
                 .set(meter, 4);
                // A failed control mode write stops here, so the script table is never written for
                // that meter.
                if (!resScriptTablePhase)
                {
                    return false;
                }
            }
            return await new ScriptTablePhase(iTariffLogger)
              .set(meter, scriptList, requestId);
        }
 
        /// <summary>
        /// Uses no instance state; the result depends only on the reading passed in.
        /// </summary>
        public ScriptTableOutput fillByReading(Reading reading)
        {
            return ScriptTablePhase.fillByReading(reading);
        }

  
        public virtual List<ScriptAction> createScripts(List<DayDTO> Days)
        {
            var scriptList = new List<ScriptAction>();
            foreach (var day in Days)
            {
                foreach (var swich in day.RegistersSwitchs)
                {
                    // A switch with both register 1 and 2 codes calls TariffScripts twice. The
                    // second call builds the same pair from all of the switch's registers and
                    // reuses the script made by the first, so no duplicate is added.
                    foreach (var rates in swich.registerRateCodes)
                    {
                        // Register ids other than 1, 2 and 3 are ignored. When a switch mixes
                        // register 3 with 1 or 2, its ScriptSelector keeps whichever value the
                        // last processed rate code assigned.
                        switch (rates.registerId)
                        {
                            case 1:
                            case 2:
                                TariffScripts(swich, scriptList);
                                break;
                            case 3:
                                doesIthaveRelay = true;
                                ConnectDisconnectScripts(swich, scriptList, rates.RateCode);
                                break;
                        }
                    }

                }
            }
            return scriptList;
        }

        /// <summary>
        /// Reserved scripts carry only an identifier, with no time or rate codes, and each is added
        /// at most once however many switches use it.
        /// </summary>
        private void ConnectDisconnectScripts(RegistersSwitchDTO swich, List<ScriptAction> scriptList, string rateCode)
        {

            // Rate codes other than CONNECT or DISCONNECT, in any case, leave the switch selector
            // unchanged.
            if (rateCode.ToUpper() =="CONNECT")
            {
                if (scriptList
                    .FirstOrDefault(script =>
                    script.ScriptIdentifier == RESERVED_CONNECT_SCRIPT_FID2
                    )==null)
                {
                    scriptList.Add(
                        new ScriptAction()
                        {
                            ScriptIdentifier = RESERVED_CONNECT_SCRIPT_FID2
                        }
                        );
                }
                swich.ScriptSelector = RESERVED_CONNECT_SCRIPT_FID2;
            }
            else if (rateCode.ToUpper() == "DISCONNECT")
            {
                if (scriptList
                    .FirstOrDefault(script =>
                    script.ScriptIdentifier == RESERVED_DISCONNECT_SCRIPT_FID2
                    ) == null)
                {
                    scriptList.Add(
                        new ScriptAction()
                        {
                            ScriptIdentifier = RESERVED_DISCONNECT_SCRIPT_FID2
                        }
                        );
                }
                swich.ScriptSelector = RESERVED_DISCONNECT_SCRIPT_FID2;
            }

        }

        /// <summary>
        /// Switches with the same rate code pair reuse one script. A new pair takes the lowest
        /// free identifier, skipping the reserved connect and disconnect identifiers.
        /// </summary>
        protected virtual void TariffScripts(RegistersSwitchDTO swich, List<ScriptAction> scriptList)
        {
            var checkForUpdate = new ScriptAction();
            foreach (var rate in swich.registerRateCodes)
            {
                switch (rate.registerId)
                {
                    case 1:
                        checkForUpdate.ActiveEnergyRateCode = rate.RateCode;
                        break;
                    case 2:
                        checkForUpdate.MaximumDemandRateCode = rate.RateCode;
                        break;
                }
            }
            // The pair is the key. For switches carrying (A, B), (A, C) and (A, B), the first two
            // get identifiers 1 and 2, and the third reuses 1.
            var script = scriptList.FirstOrDefault(s => s.ActiveEnergyRateCode == checkForUpdate.ActiveEnergyRateCode
                                        && s.MaximumDemandRateCode == checkForUpdate.MaximumDemandRateCode);
            if (script != null)
            {
                swich.ScriptSelector = script.ScriptIdentifier;
            }
            else
            {
                // The script's Time comes from the first switch that introduced this pair; later
                // switches that reuse it do not change it.
                var newScript = new ScriptAction
                {
                    Time = swich.Time,
                    ScriptIdentifier = NextTariffScriptIdentifier(scriptList),
                };
                newScript.ActiveEnergyRateCode = checkForUpdate.ActiveEnergyRateCode;
                newScript.MaximumDemandRateCode = checkForUpdate.MaximumDemandRateCode;
                swich.ScriptSelector = newScript.ScriptIdentifier;
                scriptList.Add(newScript);
            }
            // Checked after the script is already added, so the list keeps the out-of-range entry
            // when this throws.
            if (swich.ScriptSelector > MAX_TARIFF_RATES_FID2)
            {
                throw new Exception("Too many number of " + "day switches" + " in the calendar (the " + "maximum number of day switches" + " in FID2 is " + "7" + "). Please check the " + "daily patterns" + " of the calendar");
            }
        }

        /// <summary>
        /// Returns the lowest unused identifier starting at 1. For a list holding 1, 2 and 3 it
        /// returns 4; for one holding 1 to 7 it skips 8 and 9 and returns 10.
        /// </summary>
        protected static ushort NextTariffScriptIdentifier(List<ScriptAction> scriptList)
        {
            int id = 1;
            while (id == RESERVED_CONNECT_SCRIPT_FID2 || id == RESERVED_DISCONNECT_SCRIPT_FID2
                || scriptList.Any(s => s.ScriptIdentifier == id))
            {
                id++;
            }
            return (ushort)id;
        }

    }
}
