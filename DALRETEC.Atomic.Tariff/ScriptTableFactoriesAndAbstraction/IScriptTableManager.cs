/*
 * Contract for script tables: building ScriptActions from days, writing them asynchronously to a
 * meter with logging under a request id, and parsing readings into output.
 */
using Contracts;
using DALRETEC.Atomic.Tariff.Models;
using DALRETEC.Atomic.Tariff.TariffResultLogger;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Tariff.ScriptTableFactoriesAndAbstraction
{
   public interface IScriptTableManager
    {
        Task<bool> set(ITariffLogger iTariffLogger, Meter meter, IList<ScriptAction> scriptList,Guid requestId);
        ScriptTableOutput fillByReading(Reading reading);
        List<ScriptAction> createScripts(List<DayDTO> Days);
    }
}
