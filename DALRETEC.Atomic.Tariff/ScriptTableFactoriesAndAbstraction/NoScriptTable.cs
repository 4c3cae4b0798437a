/*
 * Script-table strategy for meters that carry no script table. set writes nothing and reports
 * success, fillByReading yields null, and createScripts only gives each day switch a selector
 * taken from its first rate code.
 */
using Contracts;
using DALRETEC.Atomic.Tariff.Models;
using DALRETEC.Atomic.Tariff.TariffResultLogger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Tariff.ScriptTableFactoriesAndAbstraction
{
    public class NoScriptTable : IScriptTableManager
    {
        public async Task<bool> set(ITariffLogger iTariffLogger, Meter meter, IList<ScriptAction> scriptList, Guid requestId)
        {


            return true;
        }

        public ScriptTableOutput fillByReading(Reading reading)
        {
            return null;
        }

        public List<ScriptAction> createScripts(List<DayDTO> Days)
        {
            foreach (var day in Days)
            {
                foreach (var swich in day.RegistersSwitchs)
                {
                    bool check = false;
                    // Takes the first digit from 1 to 9 in the first rate code as the selector,
                    // e.g. "T2" gives 2 and "A12" gives 1; a code such as "T0" has none and
                    // throws. An empty registerRateCodes list throws on the [0] index.
                    foreach (var c in swich.registerRateCodes[0].RateCode.ToArray())
                    {
                        if (char.IsDigit(c) && c!='0')
                        {
                            swich.ScriptSelector = Convert.ToUInt16(c.ToString());
                            check = true;
                            break;
                        }
                    }
                    if (!check)
                    {
                        throw new Exception("RateCodes Problem and cannot be parsed as numbers");
                    }
                }

            }
            // The empty list leaves set with no script entries to write.
            return new List<ScriptAction>();
        }
    }
}
