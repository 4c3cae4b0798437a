/*
 * Describes one scripted action with a time, three rate codes and a 16-bit identifier.
 */
using System;
namespace DALRETEC.Atomic.Tariff.Models
{
    public class ScriptAction
    {
        /// <summary>
        /// Only these two rate codes start empty; Time and ConnectDisconnectRateCode stay null
        /// until set.
        /// </summary>
        public ScriptAction()
        {
            MaximumDemandRateCode = string.Empty;
            ActiveEnergyRateCode = string.Empty;
        }

        public string Time { get; set; }

        public string MaximumDemandRateCode { get; set; }

        public string ActiveEnergyRateCode { get; set; }

        public string ConnectDisconnectRateCode { get; set; }

        public UInt16 ScriptIdentifier { get; set; }
    }
}
