using System.Collections.Generic;
using System.Linq;
using Contracts;

namespace DALRETEC.Atomic.Tariff.Phases.CastPhase
{
    /// <summary>
    /// Merges switches that share a Time into the first switch at that time.
    /// </summary>
    public class TariffScrptsOptimizer
    {
        //This algorithm is for removing the all tariffs set on the same time , and merge all of them in 1 list with 
        //the time as there id.
        public virtual List<RegistersSwitchDTO> optimizer(List<RegistersSwitchDTO> RegistersSwitchs)
        {
            List<RegistersSwitchDTO> FinalOptimizedList = new List<RegistersSwitchDTO>();
            foreach (RegistersSwitchDTO item in RegistersSwitchs)
            {
                // Time is compared as exact text, so "08:00" and "8:00" are not merged.
                RegistersSwitchDTO el = FinalOptimizedList.FirstOrDefault(i => i.Time == item.Time);
                if (el == null)
                {
                    FinalOptimizedList.Add(item);
                }
                else
                {
                    // Rate codes are added into the first item itself, so the input objects
                    // change; order of first appearance is kept.
                    el.registerRateCodes.AddRange(item.registerRateCodes);
                }
            }

            return FinalOptimizedList;
        }
    }
}
