/*
 * Picks tariff component implementations for a meter. Loggers are chosen by overload: a meter with
 * a request id gets an asynchronous logger, and a result detail gets a synchronous one. The cast
 * parameter and the script table manager are chosen from the meter name. A name starting with "0"
 * sends both down the alternate path, giving CastTarrifParameterOldHxe paired with NoScriptTable.
 */
using Contracts;
using DALRETEC.Atomic.Tariff.Phases.CastPhase;
using DALRETEC.Atomic.Tariff.ScriptTableFactoriesAndAbstraction;
using DALRETEC.Atomic.Tariff.TariffResultLogger;
using System;

namespace DALRETEC.Atomic.Tariff.Factory
{
    public class TariffComponentsFactory
    {
        public ITariffLogger createTariffLogger(Meter meter, Guid requestId, string type = "ASYNC")
        {
            return new TariffAsyncLogger(meter, requestId);
        }
        public ITariffLogger createTariffLogger(TariffResultDetail tariffResultDetail, string type = "SYNC")
        {
            return new TariffSyncLogger(tariffResultDetail);
        }

        public CastTarrifParameter createCastTarrifParameter(Meter meter, IScriptTableManager scriptTableManager)
        {
            if(meter.Name.StartsWith("0"))
            {
                return new CastTarrifParameterOldHxe(meter, scriptTableManager);
            }
            else
            {
                return new CastTarrifParameter(meter, scriptTableManager);
            }

        }
        public IScriptTableManager createScriptTableManager(Meter meter, string procedureVersion = "")
        {
            // This test runs first, so a name such as "0TFC1" gets NoScriptTable rather than a TFC
            // table.
            if (meter.Name.Contains("LYE") || meter.Name.StartsWith("0"))
            {
                return new NoScriptTable();
            }
            else if (meter.Name.Contains("TFC") || meter.Name.Contains("EAA"))
            {
                if(string.IsNullOrEmpty(procedureVersion))
                {
                    return new HasScriptTable();
                }
                else
                {
                    // This is a substring match, so any version text containing "1.3" selects
                    // ScriptTableFid2_1_3, and every other TFC or EAA version falls back to
                    // HasScriptTable.
                    if (procedureVersion.Contains("1.3"))
                        return new ScriptTableFid2_1_3();
                    else
                        return new HasScriptTable();

                }

            }
            else
            {
                return new HasScriptTable();
            }
        }


    }
}
