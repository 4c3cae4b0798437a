/*
 * Builds and writes the script table for this meter family. createScripts walks every day switch,
 * and TariffScripts groups switches by their combination of active-energy, maximum-demand and
 * connect/disconnect rate codes. Each distinct combination gets one ScriptAction, and the switch's
 * ScriptSelector points at it. createScripts has to run before set, because TariffScripts is what
 * sets doesIthaveRelay. set then writes control mode 6 to the disconnect control object before
 * handing the script list to ScriptTablePhase.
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
    public class ScriptTableFid2_1_3 : HasScriptTable
    {
        public override async Task<bool> set(ITariffLogger iTariffLogger, Meter meter,
            IList<ScriptAction> scriptList, Guid requestId)
        {
            //**///📋Scritable PHASE📋//**//
            if (doesIthaveRelay)
            {
                // Runs only when some switch carried a register-3 rate code; a failed mode write
                // returns here without writing the script table.
                bool resScriptTablePhase = await new DisconnectControlModePhase(iTariffLogger)
                 .set(meter, 6);
                if (!resScriptTablePhase)
                {
                    return false;
                }
            }
            return await new ScriptTablePhase(iTariffLogger)
              .set(meter, scriptList, requestId);
        }

        public override List<ScriptAction> createScripts(List<DayDTO> Days)
        {
            var scriptList = new List<ScriptAction>();
            foreach (var day in Days)
            {
                foreach (var swich in day.RegistersSwitchs)
                {
                    // TariffScripts reads all of the switch's rates itself, so a switch with
                    // registers 1 and 2 calls it twice; the second call finds the script the first
                    // call added and assigns the same selector again. Switches with no register
                    // from 1 to 3 get no selector here.
                    foreach (var rates in swich.registerRateCodes)
                    {
                        switch (rates.registerId)
                        {
                            case 1:
                            case 2:
                            case 3:
                                TariffScripts(swich, scriptList);
                                break;
                        }
                    }

                }
            }
            return scriptList;
        }

        protected override void TariffScripts(RegistersSwitchDTO swich, List<ScriptAction> scriptList)
        {
            // Collects the switch's codes into a lookup key; codes for registers absent from the
            // switch stay null, and null matches null in the search below.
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
                    case 3:
                        // Nothing in this class resets the flag, so it stays true for later set
                        // calls on the same instance.
                        doesIthaveRelay = true;
                        // Upper-casing makes "on" and "ON" share one script.
                        checkForUpdate.ConnectDisconnectRateCode = rate.RateCode.ToUpper();
                        break;
                }
            }
            var script = scriptList.FirstOrDefault(s => s.ActiveEnergyRateCode == checkForUpdate.ActiveEnergyRateCode
                                        && s.MaximumDemandRateCode == checkForUpdate.MaximumDemandRateCode
                                        && s.ConnectDisconnectRateCode == checkForUpdate.ConnectDisconnectRateCode);
            if (script != null)
            {
                swich.ScriptSelector = script.ScriptIdentifier;
            }
            else
            {
                // A new combination keeps the Time of the first switch that produced it; later
                // switches with the same codes only reuse its identifier.
                var newScript = new ScriptAction
                {
                    Time = swich.Time,
                    ScriptIdentifier = NextTariffScriptIdentifier(scriptList),
                };
                newScript.ActiveEnergyRateCode = checkForUpdate.ActiveEnergyRateCode;
                newScript.MaximumDemandRateCode = checkForUpdate.MaximumDemandRateCode;
                newScript.ConnectDisconnectRateCode = checkForUpdate.ConnectDisconnectRateCode;
                swich.ScriptSelector = newScript.ScriptIdentifier;
                scriptList.Add(newScript);
            }
            // Identifiers grow by one per distinct combination and skip the reserved connect and
            // disconnect identifiers, so a 30th combination throws, since the limit is 31.
            if (swich.ScriptSelector > MAX_TARIFF_RATES_FID2)
            {
                throw new Exception("Too many number of " + "day switches" + " in the calendar (the " + "maximum number of day switches" + " in FID2 is " + "7" + "). Please check the " + "daily patterns" + " of the calendar");
            }
        }
    }
}
